using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// The notice of the viewset template editor that another instance holds the templates. Its data context is set by the <see cref="EditorView"/>.
    /// </summary>
    public partial class LockedView : UserControl
    {
        public LockedView()
        {
            InitializeComponent();
        }
    }
}
