using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// Extends <see cref="ISidexisMediaWorkspaceModel" />.
    /// Provides the MediaWorkspace with MediaFrame specific control and validation methods as required e.g. by the WorkspaceDefaultsManager.
    /// </summary>
    /// <remarks>This interface was introduced by SidexisTenTwo-Spitfire</remarks>
    public interface IDynamicMediaWorkspaceBase : ISidexisMediaWorkspaceModel, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost
    {
        /// <summary>
        /// Call this before ChangeMediaFrame, since a workspace may not support every frame type.
        /// </summary>
        bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType);

        /// <summary>
        /// Replaces the given frame with one of the new type inside this workspace.
        /// </summary>
        void ChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType);
    }
}
