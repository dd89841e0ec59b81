using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// Contract of the view model MediaWorkspaceNavigationItemViewModel, as the modules and views use it.
    /// </summary>
    public interface IMediaWorkspaceNavigationItemViewModel : IReadOnlyViewModel<IMediaWorkspaceModel>
    {
        bool IsCloseEnabled { get; set; }

        string CloseWorkspaceDisabledToolTip { get; set; }
    }
}
