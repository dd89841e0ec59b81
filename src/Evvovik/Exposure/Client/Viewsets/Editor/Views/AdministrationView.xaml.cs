using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// The template list of the viewset template editor: new, edit and delete. Its data context is set by the <see cref="EditorView"/>.
    /// </summary>
    public partial class AdministrationView : UserControl
    {
        public AdministrationView()
        {
            InitializeComponent();
        }
    }
}
