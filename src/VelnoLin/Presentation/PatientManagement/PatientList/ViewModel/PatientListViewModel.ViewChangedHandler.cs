/*
 * Handles view-change notifications for the patient list by deciding whether to rebuild the list
 * and whether to refresh the selected patient. The handler checks IsConfiguring first, then
 * IsHidden, and then branches on eventArgs.Reason. When the list is visible, each reason calls
 * InitiatePrepareForViewOperationAsync with its own filter, navigation and scroll arguments. When
 * it is hidden, only the selected patient may be updated and NeedRefresh is set. A cancelled
 * operation ends the handler quietly; other exceptions are not caught here.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;

using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.Controls.Extensions;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Resources.ResourceDefinitions.GlobalizationSource;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList;
using VelnoLin.Presentation.Controls;
using VelnoLin.Resources;
using VelnoLin.Resources.ResourceDefinitions;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Because this is async void, whoever raises the event does not wait for it. Because of
        /// ConfigureAwait(false), code after each await may run off the original synchronization
        /// context.
        /// </summary>
        private async void PatientListViewModel_ViewChanged(object sender, PatientListViewChangedEventArgs eventArgs)
        {
            if (IsConfiguring)
            {
                // While configuring, nothing is prepared for any reason; the change is only
                // recorded through NeedRefresh.
                NeedRefresh = true;
                return;
            }
            if (!IsHidden)
            {
                switch (eventArgs.Reason)
                {
                    // These three reasons share one path, which prepares the list with the patient
                    // filter reapplied.
                    case PatientListViewChangedReason.AutoRefreshTimerExpired:
                    case PatientListViewChangedReason.TargetServerAdressChanged:
                    case PatientListViewChangedReason.FilterCriteriaChanged:
                        {
                            // Each case catches only OperationCanceledException, so a cancelled
                            // preparation ends this handler without further steps.
                            try
                            {
                                await InitiatePrepareForViewOperationAsync(isHidden: false, needApplyPatientFilter: true).ConfigureAwait(false);
                            }
                            catch (OperationCanceledException)
                            {
                            }
                        }
                        break;

                    case PatientListViewChangedReason.ViewNavigatedToPatientList:
                        {
                            try
                            {
                                await InitiatePrepareForViewOperationAsync(false, true).ConfigureAwait(false);
                                // The selected patient is updated only after preparation finishes,
                                // and only if a patient is selected.
                                if (SelectedPatient == null)
                                    return;
                                await this.UpdateSelectedPatientOperationAsync().ConfigureAwait(false);
                            }
                            catch (OperationCanceledException)
                            {
                            }
                        }
                        break;

                    case PatientListViewChangedReason.PatientSelectedInMainViewChanged:
                        {
                            try
                            {
                                // The first two arguments are passed by position, here true and
                                // false, so the patient filter is not reapplied. The active item
                                // is navigated to and centered.
                                await InitiatePrepareForViewOperationAsync(true, false, navigationRequestReason: NavigationBehaviourRequestReason.PatientSelectedInMainViewChanged, scrollBehaviour: ScrollBehaviour.NavigateToActiveItemAndCenter).ConfigureAwait(false);
                            }
                            catch (OperationCanceledException)
                            {
                            }
                        }
                        break;

                    case PatientListViewChangedReason.SortInfoChanged:
                        {
                            // This starts as the generic sort reason and is narrowed only when
                            // exactly one of name or sort mode changed.
                            NavigationBehaviourRequestReason navigationReason = NavigationBehaviourRequestReason.SortInfoChanged;
                            SortInfoChangedEventArgs eventargs = (SortInfoChangedEventArgs)eventArgs.Data;
                            // For example, going from Name "Age" ascending to "Age" descending
                            // matches this branch and yields SortDirectionChanged. Going from
                            // "Age" ascending to "Name" descending changes both values, so neither
                            // branch matches and the reason stays SortInfoChanged.
                            if (eventargs.NewValue.Name == eventargs.OldValue.Name && eventargs.NewValue.SortMode != eventargs.OldValue.SortMode)
                            {
                                navigationReason = NavigationBehaviourRequestReason.SortDirectionChanged;
                            }
                            else if (eventargs.NewValue.SortMode == eventargs.OldValue.SortMode && eventargs.NewValue.Name != eventargs.OldValue.Name)
                            {
                                navigationReason = NavigationBehaviourRequestReason.SortColumnChanged;
                            }

                            try
                            {
                                // Only a pure direction change uses ScrollBehaviour.None. A column
                                // change or a combined change centers the active item.
                                await InitiatePrepareForViewOperationAsync(true, false, navigationRequestReason: navigationReason, scrollBehaviour: navigationReason == NavigationBehaviourRequestReason.SortDirectionChanged ? ScrollBehaviour.None : ScrollBehaviour.NavigateToActiveItemAndCenter).ConfigureAwait(false);
                            }
                            catch (OperationCanceledException)
                            {
                            }
                        }
                        break;

                    case PatientListViewChangedReason.ViewInitialized:
                        {
                            // Preparation runs here only when no prepare operation exists yet, so
                            // a repeated ViewInitialized starts nothing new.
                            if (_prepareForViewOperation == null)
                            {
                                try
                                {
                                    // Both flags are false here, so unlike navigation to the list,
                                    // this first preparation does not reapply the filter.
                                    await InitiatePrepareForViewOperationAsync(false, false).ConfigureAwait(false);
                                    if (SelectedPatient == null)
                                        return;
                                    await this.UpdateSelectedPatientOperationAsync().ConfigureAwait(false);
                                }
                                catch (OperationCanceledException)
                                {
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                switch (eventArgs.Reason)
                {
                    case PatientListViewChangedReason.ViewNavigatedToPatientList:
                    case PatientListViewChangedReason.ViewInitialized:
                        {
                            try
                            {
                                // While hidden, the list itself is not prepared; at most the
                                // selected patient is updated, and only if one is selected.
                                if (SelectedPatient != null)
                                    await this.UpdateSelectedPatientOperationAsync().ConfigureAwait(false);
                            }
                            catch (OperationCanceledException)
                            {
                            }
                        }
                        break;
                }

                // This runs for every reason in the hidden branch, including after the
                // selected-patient update, so the skipped list preparation stays recorded.
                NeedRefresh = true;
            }
        }
    }
}
