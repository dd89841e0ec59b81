using VelnoLin.Presentation.Common;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// View model of the tilt head toolbar: its view binds the tilt head model's grid switch.
    /// </summary>
    public class VolumeAdjustmentToolbarViewModel : ViewModelBase<ITiltHeadModel>, IVolumeAdjustmentToolbarViewModel
    {
    }
}
