using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar
{
    /// <summary>
    /// Contract of the view of the tilt head toolbar, as the modules and views use it.
    /// </summary>
    public interface IVolumeAdjustmentToolbarView : IView<IVolumeAdjustmentToolbarViewModel>
    {
    }
}
