using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.VolumeAdjustment.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar
{
    /// <summary>
    /// Contract of the view model of the tilt head toolbar, as the modules and views use it.
    /// </summary>
    public interface IVolumeAdjustmentToolbarViewModel : IViewModel<ITiltHeadModel>
    {
    }
}
