using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    /// <summary>
    /// Opens the panorama region editor for a volume; the edited region and patient pose come back through the token.
    /// </summary>
    public interface IPanoramaRegionEditorCapability : ICapability<IVolumeModel, PanoramaRegionEditorResult>
    {
    }
}
