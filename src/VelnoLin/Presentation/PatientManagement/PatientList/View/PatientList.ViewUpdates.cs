/*
 * Syncs the patient list with its view model: a selection change updates the list view's selected
 * Guid and passes the patient to the view model, while show and update requests run their core
 * routines on the control's dispatcher.
 */
using VelnoLin.Tools.Extensions;
using System;
using System.Threading;
using System.Windows;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    /// <summary>
    /// Interaction logic for PatientList.xaml
    /// </summary>

    public partial class PatientList : System.Windows.Controls.UserControl
    {
        private async void OnSelectionChangedAsync(Business.PatientManagement.Contracts.IPatientModel oldPatient, Business.PatientManagement.Contracts.IPatientModel newPatient)
        {
            if (Equals(oldPatient, newPatient) ||
                ViewModel is null)
                return;

            this.lvwListView.SelectedGuid = newPatient?.Guid;

            // Stops when the view model already holds this patient, so a change it made itself is
            // not sent back to it.
            if (Equals(ViewModel.SelectedPatient, newPatient))
                return;

            try
            {
                // Cancellation is swallowed because this async void handler has no caller to
                // report to.
                await ViewModel.SelectPatientAsync(newPatient, true, true, CancellationToken.None).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { }
        }

        private async void ShowPatientListView()
        {
            if (Dispatcher == null)
                return;

            await Dispatcher.InvokeAsync(new Action(ShowPatientListViewCore)).Task.ConfigureAwait(false);
        }

        private async void UpdatePatientListView()
        {
            if (Dispatcher == null)
                return;

            await Dispatcher.InvokeAsync(new Action(UpdatePatientListViewCore)).Task.ConfigureAwait(false);
        }
    }
}
