using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.EventArguments;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// The media gallery, a dockable view: the patient's media in the timeline, an activated item shown in the current
    /// workspace, and the import.
    /// </summary>
    public partial class MediaGallery : UserControl, IMediaGallery
    {
        public MediaGallery()
        {
            InitializeComponent();
        }

        public IMediaGalleryViewModel ViewModel
        {
            get { return DataContext as IMediaGalleryViewModel; }
            set { DataContext = value; }
        }

        private void OnItemActivated(object sender, FenterixValueEventArgs<IMediaSummaryContainer> e)
        {
            (ViewModel as MediaCatalogViewModelBase<IMediaGalleryModel>)?.MediaRegister(sender, e);
        }
    }
}
