/*
 * Sets the list's selected patient through the shared _selectionChangeOperation and reports
 * whether the selection was applied, optionally scrolling to it afterwards.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        #region Selection change

        private async Task<bool> SetPatientModelSelectionAsync(IPatientModel patient, bool force, CancellationToken cancellationToken, bool scrollToSelection)
        {
            // The local function captures this flag and sets it only at its end, so it stays false
            // when the patient is outside the current view.
            var result = false;
            await _selectionChangeOperation.ExecuteAsync(SelectPatientAsync, cancellationToken).ConfigureAwait(false);
            return result;

            async Task SelectPatientAsync(CancellationToken ctx)
            {
                ctx.ThrowIfCancellationRequested();

                // A null patient or force skips the DataProvider view check, so either case always
                // counts as in view.
                var isInView = patient == null || force || DataProvider.IsPartOfView(patient);

                ctx.ThrowIfCancellationRequested();

                if (!isInView)
                {
                    return;
                }

                SelectedPatient = patient;
                if (scrollToSelection) await ScrollToSelectionAsync(ctx).ConfigureAwait(false);
                // This is reached only after the optional scroll has completed.
                result = true;
            }
        }

        #endregion
    }
}
