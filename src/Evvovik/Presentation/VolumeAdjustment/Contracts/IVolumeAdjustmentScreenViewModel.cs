using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.VolumeAdjustment.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Contract of the view model VolumeAdjustmentScreenViewModel, as the modules and views use it.
    /// </summary>
    public interface IVolumeAdjustmentScreenViewModel : IViewModel<IVolumeAdjustmentScreenModel>
    {
    }
}
