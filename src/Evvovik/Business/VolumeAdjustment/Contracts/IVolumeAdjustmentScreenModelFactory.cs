using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Callbacks;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;

namespace Evvovik.Business.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Creates the screen model of one adjustment session for a volume; the token receives its outcome.
    /// </summary>
    public interface IVolumeAdjustmentScreenModelFactory
    {
        IVolumeAdjustmentScreenModel Create(IVolumeModel volume, ProcessingToken<PanoramaRegionEditorResult> processingToken);
    }
}
