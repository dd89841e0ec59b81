/*
 * Public entry point that prepares the patient list for display, passing every option through the
 * shared operation object, which runs the implementation.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// All parameters are optional, so a bare call uses each type's default values.
        /// </summary>
        public async Task PrepareForViewOperationAsync(bool invalidate = false, bool silent = false, NavigationBehaviourRequestReason reason = default, ScrollBehaviour desiredScrollBehaviour = default, CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) lets the method finish without returning to the caller's
            // synchronization context, such as a UI thread.
            await this._prepareForViewOperation.ExecuteAsync(ctx => PrepareForViewOperationImplAsync(invalidate, silent, reason, desiredScrollBehaviour, ctx),
                0, cancellationToken).ConfigureAwait(false);
        }
    }
}
