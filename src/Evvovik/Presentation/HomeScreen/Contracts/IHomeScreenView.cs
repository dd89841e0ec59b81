using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view HomeScreenView, as the modules and views use it.
    /// </summary>
    public interface IHomeScreenView : IView<IHomeScreenViewModel>
    {
    }
}
