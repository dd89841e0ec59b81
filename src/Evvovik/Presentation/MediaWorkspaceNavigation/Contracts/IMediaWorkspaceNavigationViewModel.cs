using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation.Contracts
{
    /// <summary>
    /// Contract of the view model MediaWorkspaceNavigationViewModel, as the modules and views use it.
    /// </summary>
    public interface IMediaWorkspaceNavigationViewModel : IViewModel<IMediaWorkspaceNavigationModel>
    {
        string Title { get; }
    }
}
