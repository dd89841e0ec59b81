using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// The editing of one template of the viewset template editor: its name, description and boxes. Its data context is set by the <see cref="EditorView"/>.
    /// </summary>
    public partial class EditView : UserControl
    {
        public EditView()
        {
            InitializeComponent();
        }
    }
}
