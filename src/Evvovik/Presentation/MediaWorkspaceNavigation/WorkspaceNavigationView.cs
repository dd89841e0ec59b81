/*
 * Serves as the workspace navigation view by holding a settable view model reference; it has no
 * logic of its own.
 */
using System.Windows.Controls;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation{

	public class WorkspaceNavigationView:IWorkspaceNavigationView
	{
		public IWorkspaceNavigationViewModel ViewModel { get; set; }
	}
 
 
}
