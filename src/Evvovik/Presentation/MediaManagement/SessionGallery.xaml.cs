using Evvovik.Presentation.MediaManagement.Contracts;
using UserControl = System.Windows.Controls.UserControl;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// The session gallery, a dockable view: the current patient's saved sessions; a double click, or a drag onto the
    /// work area, restores one.
    /// </summary>
    public partial class SessionGallery : UserControl, ISessionGallery
    {
        public SessionGallery()
        {
            InitializeComponent();
        }

        public ISessionGalleryViewModel ViewModel
        {
            get { return DataContext as ISessionGalleryViewModel; }
            set { DataContext = value; }
        }
    }
}
