using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Contract of the view VolumeAdjustmentScreenView, as the modules and views use it.
    /// </summary>
    public interface IVolumeAdjustmentScreenView : IView<IVolumeAdjustmentScreenViewModel>
    {
    }
}
