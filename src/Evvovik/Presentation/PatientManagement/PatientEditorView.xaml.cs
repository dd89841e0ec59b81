using System.Windows.Controls;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// The back of the patient card: the fields of the patient being edited, with save and cancel; its data context
    /// is the <see cref="PatientEditorViewModel"/>.
    /// </summary>
    public partial class PatientEditorView : UserControl
    {
        public PatientEditorView()
        {
            InitializeComponent();
        }
    }
}
