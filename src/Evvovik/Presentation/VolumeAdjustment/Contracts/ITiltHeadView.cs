using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment.Contracts
{
    /// <summary>
    /// Contract of the view TiltHeadView, as the modules and views use it.
    /// </summary>
    public interface ITiltHeadView : IView<ITiltHeadViewModel>
    {
    }
}
