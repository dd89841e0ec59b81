using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    /// <summary>
    /// Opens the volume adjustment screen for a volume; the result carries the panorama region and the patient pose
    /// that the user confirmed.
    /// </summary>
    public interface IPanoramaRegionEditorCapability : ICapability<IVolumeModel, PanoramaRegionEditorResult>
    {
    }
}
