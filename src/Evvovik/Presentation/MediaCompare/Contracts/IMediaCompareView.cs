using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaCompare.Contracts
{
    /// <summary>
    /// Contract of the view MediaCompareView, as the modules and views use it.
    /// </summary>
    public interface IMediaCompareView : IView<IMediaCompareViewModel>
    {
    }
}
