/*
 * Keeps a cached patient list view in step with patient notifications. Handlers for a single
 * removal, bulk changes and a server reconnect either apply each change to the view through the
 * SmartApply helpers or clear the cache, then raise patientChanged and viewChanged. Bulk changes
 * are applied under _internalDataAccessLocker, and viewChanged is raised only when the change
 * altered the view. Filter parsing, query matching and sorting go to
 * PatientListDataProviderUtilities with the shared _localeInfo. Dispose unsubscribes through a
 * counter that lets only the first call through.
 */
using VelnoLin.Business.Model.Contracts.ConnectionStateMonitor;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    /// <summary>
    /// DataProvider for PatientListView
    /// </summary>
    public sealed partial class PatientListDataProvider : IPatientListDataProvider
    {
        #region IPatientListDataProvider

        #region auto refresh

        /// <summary>
        /// Raises patientChanged for every removal, even when the patient was never in the view.
        /// viewChanged follows only if SmartApplyRemove reports that the view changed.
        /// </summary>
        private void OnPatientRemoved(PatientRemovedEventArgs args)
        {
            var removedModel = args.RemovedModel;
            var eventArgs = new PatientListPatientChangedEventArgs(removedModel, PatientListPatientChangedReason.Removed);

            patientChanged?.Invoke(this, eventArgs);

            if (!SmartApplyRemove(removedModel))
            {
                return;
            }

            viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.ItemRemoved, eventArgs));
        }

        private void OnPatientBulkChange(PatientBulkChangeEventArgs args)
        {
            var hasChanged = false;

            lock (_internalDataAccessLocker)
            {
                // An empty change set is treated as a change to everything, so the cache is
                // cleared with notification instead of being applied entry by entry.
                if (args.Changes.Any())
                {
                    // Add
                    foreach (var (_, _, model) in args.Changes.Where(themodel => themodel.OldModel == null))
                    {
                        if (SmartApplyAdd(model.Value))
                        {
                            hasChanged = true;
                        }
                    }

                    // Update
                    foreach (var (_, modelBefore, modelAfter) in args.Changes.Where(themodel => themodel.OldModel != null && themodel.NewModel != null))
                    {
                        // SmartApplyModify takes the new model first and the old model second,
                        // which is the reverse of the tuple order.
                        if (SmartApplyModify(modelAfter.Value, modelBefore.Value))
                        {
                            hasChanged = true;
                        }
                    }

                    // Remove
                    foreach (var (_, model, _) in args.Changes.Where(themodel => themodel.NewModel == null))
                    {
                        if (SmartApplyRemove(model.Value))
                        {
                            hasChanged = true;
                        }
                    }
                }
                else
                {
                    // Clear cache with notification
                    hasChanged = true;
                    InternalClearCache(true);
                }
            }

            // hasChanged stays false when every SmartApply call returns false, for example when
            // all changed patients fall outside the view, and then no event is raised.
            if (!hasChanged)
            {
                return; // all changes filtered out!
            }

            // A bulk notification carries a null patient and NoReason, because it can cover many
            // patients.
            var eventArgs = new PatientListPatientChangedEventArgs((IPatientModel?)null, PatientListPatientChangedReason.NoReason);
            patientChanged?.Invoke(this, eventArgs);
            viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.BulkChanges, eventArgs));
        }

        private void OnRefreshAdvised(RefreshAdvisedEventArgs args)
        {
            // HasFlag also accepts combined reasons that include ServerReconnect. Any reason
            // without that flag is ignored.
            if (!args.Reason.HasFlag(DataIntegrityRefreshTriggerReason.ServerReconnect))
            {
                return;
            }

            var eventArgs = new PatientListPatientChangedEventArgs((IPatientModel?)null, PatientListPatientChangedReason.NoReason);
            patientChanged?.Invoke(this, eventArgs);
            // The cache is cleared after patientChanged is raised and before viewChanged with
            // Invalidated is raised.
            InternalClearCache(true);
            viewChanged?.Invoke(this,
                new PatientListViewChangedEventArgs(PatientListViewChangedReason.Invalidated,
                    eventArgs));
        }
        #endregion

        #region misc

        public FilterInfo ParseSearchText(string searchText, IUserModel? attendingDoctor, bool? deleteFlag)
        {
            return PatientListDataProviderUtilities.BuildFilterInfo(searchText, attendingDoctor, deleteFlag, _localeInfo);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Tests the patient against the current _query, not against the cached list.
        /// </summary>
        public bool IsPartOfView(IPatientModel patient)
        {
            return PatientListDataProviderUtilities.IsQueryMatching(patient, _query, _localeInfo);
        }
        #endregion

        #region Cache handling
        public void ClearCache()
        {
            InternalClearCache(true);
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            OnDispose();
        }

        private void OnDispose()
        {
            // Only the call that raises the counter to 1 goes on, so repeated or concurrent
            // Dispose calls do nothing.
            if (Interlocked.Increment(ref _disposedCounter) > 1)
            {
                return;
            }

            // _subscribed is cleared before the subscriptions are removed.
            _subscribed = false;
            _subscriptions.UnsubscribeAll();
        }
        #endregion

        private int Compare(IPatientModel patientA, IPatientModel patientB, OrderBy order)
        {
            // Ordering depends on _localeInfo, so the same patients can sort differently under
            // another locale.
            return PatientListDataProviderUtilities.Compare(patientA, patientB, order, _localeInfo);
        }

        #endregion
    }
}
