/*
 * Sets the HIPAA settings view model as the control's data context before InitializeComponent, so
 * XAML bindings resolve against it from the start.
 */
using System.Windows.Controls;

namespace Evvovik.Presentation.PatientManagement
{
    public partial class HipaaConfigView : UserControl
    {
        public HipaaConfigView(HipaaConfigViewModel hipaaConfigViewModel)
        {
            DataContext = hipaaConfigViewModel;
            InitializeComponent();
        }

        public HipaaConfigViewModel ViewModel => DataContext as HipaaConfigViewModel;
    }
}
