/*
 * Handles viewport, sort, filter and window-selection events for the patient list view model. A
 * viewport change either applies pending viewport changes, skipped while configuring, or loads
 * slider data unless an update is already running. Sort and filter changes are re-raised to this
 * class's subscribers, and a completed window selection is forwarded to the virtualized
 * collection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel
    {
        private async void ApplyViewportChanged(object sender, RoutedEventArgs e)
        {
            if (IsConfiguring)
                return;
            try
            {
                await this.ApplyViewportChangesAsync(CancellationToken.None).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
        }

        private async void OnViewportChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // An event that arrives while a slider-data update is still executing returns here
                // instead of starting another load.
                if (_updateSliderDataOperation.IsExecuting)
                    return;
                await AcquireSliderDataOperationAsync().ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Re-raised with this view model as sender, so subscribers see the view model rather than
        /// the original event source.
        /// </summary>
        private void OnPatientListSortInfoChanged(object sender, SortInfoChangedEventArgs eventArgs) =>
            PatientListSortInfoChanged?.Invoke(this, eventArgs);

        private void OnPatientListFilterInfoChanged(object sender, FilterInfoChangedEventArgs eventArgs) =>
            PatientListFilterInfoChanged?.Invoke(this, eventArgs);

        public Task OnSelectWindowCompleted(int from, int count)
        {
            return _virtualizedCollection.SelectWindowAsync(from, count, CancellationToken.None);
        }
    }
}
