using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Contract of the view MediaWorkspaceNavigationView, as the modules and views use it.
    /// </summary>
    public interface IMediaWorkspaceNavigationView : IView<IMediaWorkspaceNavigationViewModel>
    {
    }
}
