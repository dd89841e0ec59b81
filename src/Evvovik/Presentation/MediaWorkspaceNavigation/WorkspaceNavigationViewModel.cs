/*
 * Exposes a settable workspace navigation manager as Model and adds nothing else to the
 * ViewModelBase it derives from.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation

{

	public class WorkspaceNavigationViewModel : ViewModelBase, IWorkspaceNavigationViewModel
    {
        public IMediaWorkspaceNavigationManager Model { get; set; }
	}

}
