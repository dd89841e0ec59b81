using System.Windows.Controls;
using Evvovik.Presentation.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Shows the registered patient's names, birth date and card id; its view model is its data context.
    /// </summary>
    public partial class PatientDisplayView : UserControl, IPatientDisplayView
    {
        public PatientDisplayView()
        {
            InitializeComponent();
        }

        public IPatientDisplayViewModel ViewModel
        {
            get { return (IPatientDisplayViewModel)DataContext; }
            set { DataContext = value; }
        }
    }
}
