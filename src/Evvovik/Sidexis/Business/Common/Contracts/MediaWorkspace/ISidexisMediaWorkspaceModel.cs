using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// A Sidexis media workspace: it hosts the current interaction and zooms, pans and scrolls its current
    /// media frame, as SidexisMediaWorkspaceBase does.
    /// </summary>
    public interface ISidexisMediaWorkspaceModel : IMediaWorkspaceModel, IInteractionHost, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost
    {
    }
}
