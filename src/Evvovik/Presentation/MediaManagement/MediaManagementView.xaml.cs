using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.EventArguments;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// The media selection step: the patient's media or sessions in the timeline, the switch between them and the
    /// button that opens the selection. The view model gets ready for use (the timeline's selection) with the view.
    /// </summary>
    public partial class MediaManagementView : UserControl, IMediaManagementView
    {
        public MediaManagementView()
        {
            InitializeComponent();
        }

        public IMediaManagementViewModel ViewModel
        {
            get { return DataContext as IMediaManagementViewModel; }
            set
            {
                DataContext = value;
                value?.GetReadyForUsage(this);
            }
        }

        private void OnItemActivated(object sender, FenterixValueEventArgs<IMediaSummaryContainer> e)
        {
            (ViewModel as MediaCatalogViewModelBase<IMediaManagementModel>)?.MediaRegister(sender, e);
        }
    }
}
