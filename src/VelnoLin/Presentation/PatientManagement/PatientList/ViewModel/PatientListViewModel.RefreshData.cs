/*
 * Reloads the patient list. It optionally marks the data stale, invalidates the virtualized
 * collection, fetches navigation info and copies its filter and sort settings into the view model.
 * Then, inside a frozen viewport, it restores selection, scroll position and focus before loading
 * the visible window. Selection and scroll run through separate operation objects, and their
 * cancellations are swallowed so later steps still run. A PatientListViewModelDataRefreshOperation
 * carries the view model, token and navigation info shared by those steps.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Resources.Constants;
using VelnoLin.Resources.Internationalization;
using VelnoLin.Resources.UI.Temp;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Security;
using VelnoLin.Tools.Virtualization;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel {
    /// <summary>
    /// Concrete view model implementation for the patient list funtionality.
    /// </summary>
    public sealed partial class PatientListViewModel : IPatientListViewModel {
        private async Task RefreshData(bool invalidate, bool silent, CancellationToken cancellationToken, NavigationBehaviourRequestReason reason, ScrollBehaviour desiredScrollBehaviour) {
            var operation = new PatientListViewModelDataRefreshOperation {
                viewModel = this,
                cancellationToken = cancellationToken
            };

            // NeedRefresh is only ever set here, never cleared, so a false invalidate leaves any
            // earlier flag as it was.
            if (invalidate) {
                NeedRefresh = true;
            }

            ClearSliderData();
            await _virtualizedCollection.InvalidateAsync(false, silent, operation.cancellationToken).ConfigureAwait(false);

            operation.navigationInfo = await RequestNavigationInfo(reason, desiredScrollBehaviour, operation.cancellationToken).ConfigureAwait(false);

            using (ConfigureBlock()) {
                SearchText       = operation.navigationInfo.Filter;
                AttendingDoctor  = operation.navigationInfo.AttendingDoctor;
                DeletedFlag      = operation.navigationInfo.DeletedFlag;
                SortColumn       = operation.navigationInfo.SortColumn;
                SortDirection    = operation.navigationInfo.SortDirection;
            }

            using (FrozenViewPortBlock()) {
                try {
                    // Cancellation is caught so that scrolling, focus and window loading still
                    // run; other exceptions propagate to the caller.
                    await _selectionChangeOperation.ExecuteAsync(operation.HandleSelectionChangeAsync, operation.cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException) {
                }

                if (operation.navigationInfo.ScrollBehaviour != ScrollBehaviour.Ignore) {
                    try {
                        await _scrollOperation.ExecuteAsync(operation.RestoreScrollPositionAsync, operation.cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) {
                    }
                }

                if (operation.navigationInfo.FocusBehaviour != FocusBehaviour.Ignore) {
                    operation.RestoreFocus(operation.navigationInfo.FocusBehaviour);
                }

                // Requests at least 64 items from the current offset: a viewport of 20 still loads
                // 64, while a viewport of 100 loads 100.
                await _virtualizedCollection.SelectWindowAsync(_viewportOffset, Math.Max(_viewportSize, 64), operation.cancellationToken).ConfigureAwait(false);
                _virtualizedCollection.Synchronize(false);
            }

            // Raised after the frozen block is disposed, so bindings read the offset only once
            // restoring has finished.
            NotifyPropertyChanged(nameof(ViewportOffset));
        }
    }
}
