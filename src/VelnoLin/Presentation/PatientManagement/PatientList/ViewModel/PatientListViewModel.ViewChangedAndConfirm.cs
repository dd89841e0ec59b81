/*
 * Runs the patient list view's lifecycle: both a view change and preparation first wait, at the
 * same time, for the attending-doctor update and for initialization to finish, and then either
 * rebuild the groups or start the prepare-for-view operation, while confirming a patient raises
 * PatientConfirmed for an entry looked up by id.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    /// <summary>View model implementation for <see cref="Contracts.PatientList.View.IPatientListView"/>.</summary>
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <inheritdoc />
        public async void OnViewChanged(object sender, PatientListViewChangedEventArgs eventArgs)
        {
            // The group refresh below starts only after both tasks complete.
            await Task.WhenAll(UpdateAttendingDoctorsAsync(false), WaitForInitializeCompletedAsync(Timeout.Infinite, default(CancellationToken))).ConfigureAwait(false);

            await FillGroupModelAsync(true, true, eventArgs.InfoRolePreferenceDirty).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task Prepare()
        {
            // This is set before any awaiting, so the view model already counts as shown while
            // preparation runs.
            this.IsHidden = false;
            await Task.WhenAll(UpdateAttendingDoctorsAsync(false), WaitForInitializeCompletedAsync(Timeout.Infinite, default(CancellationToken))).ConfigureAwait(false);
            // The second argument is the inverse of NeedRefresh, so a pending refresh passes
            // false.
            await InitiatePrepareForViewOperationAsync(false, !this.NeedRefresh, NavigationBehaviourRequestReason.PatientList).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public void ConfirmPatient(string id)
        {
            var patient = this.PatientCollection[id];
            // A null entry ends the call quietly and raises no event.
            if (patient == null)
            {
                return;
            }

            // With no handler attached, the null-conditional call raises nothing.
            PatientConfirmed?.Invoke(this, new PatientConfirmedEventArgs(patient));
        }
    }
}
