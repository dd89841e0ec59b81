/*
 * A content control that hosts the configured workspace view and exposes its DataContext as the
 * typed view model.
 */
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    internal class WrappingWorkspaceView : ContentControl, IView<WrappingWorkspaceViewModel>
    {
        public WrappingWorkspaceViewModel ViewModel
        {
            get => DataContext as WrappingWorkspaceViewModel;
            set => DataContext = value;
        }
    }
}
