/*
 * Code-behind for a WPF user control that uses the supplied selection view model as its data
 * context and copies the view model's suggested search text into the search control. It can clear
 * that filter on request and disposes the view model when it is unregistered.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.ImportModule.PatientAssignment
{
    /// <summary>
    /// Interaction logic for PatientSelectionScreen.xaml
    /// </summary>
    public partial class PatientSelectionScreen : UserControl, IRegistrationAware
    {
        public PatientSelectionScreen(PatientSelectionViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            
            //Needs to be set, otherwise value is ignored due to WPF-validation timing.
            _patientSearchControl.SearchText = viewModel.SearchText;
        }

        public void CleanupPatientFilter()
        {
            if (_patientSearchControl != null)
            {
                _patientSearchControl.SearchText = string.Empty;
            }
        }

        public void OnRegistered()
        {
        }

        /// <summary>
        /// The view model is disposed only if the data context is still a
        /// PatientSelectionViewModel; the saveConfiguration flag is not used.
        /// </summary>
        public void OnUnregistered(bool saveConfiguration)
        {
            (this.DataContext as PatientSelectionViewModel)?.Dispose();
        }
    }
}
