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
using VelnoLin.Tools.Test;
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

        private void OnPatientRemoved(PatientRemovedEventArgs args)
        {
            var removedModel = (IPatientModel)GetRemovedModel(args);
            var eventArgs = new PatientListPatientChangedEventArgs(removedModel, PatientListPatientChangedReason.PatientRemoved);

            // Patient listeners always hear about the removal. The view event only fires when the
            // removed patient affected the cached view.
            patientChanged?.Invoke(this, eventArgs);

            if (!SmartApplyRemove(removedModel))
            {
                return;
            }

            viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.PatientRemoved, eventArgs));
        }

        private void OnPatientBulkChange(PatientBulkChangeEventArgs args)
        {
            var hasChanged = false;

            lock (_internalDataAccessLocker)
            {
                // An empty change set is treated as "everything may have changed": the whole cache
                // is cleared instead of applying entries one by one.
                if (args.Changes.Any())
                {
                    // Add
                    foreach (var (_, _, model) in args.Changes.Where(themodel => themodel.modelBefore == null))
                    {
                        if (SmartApplyAdd(model.Value))
                        {
                            hasChanged = true;
                        }
                    }

                    // Update
                    foreach (var (_, modelBefore, modelAfter) in args.Changes.Where(themodel => themodel.modelBefore != null && themodel.modelAfter != null))
                    {
                        if (SmartApplyModify(modelAfter.Value, modelBefore.Value))
                        {
                            hasChanged = true;
                        }
                    }

                    // Remove
                    foreach (var (_, model, _) in args.Changes.Where(themodel => themodel.modelAfter == null))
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

            // Listeners are notified only if at least one change touched the cached view. The
            // events are raised outside the lock.
            if (!hasChanged)
            {
                return; // all changes filtered out!
            }

            // A bulk change has no single subject, so a null patient with no reason is sent.
            var eventArgs = new PatientListPatientChangedEventArgs((IPatientModel?)null, PatientListPatientChangedReason.NoReason);
            patientChanged?.Invoke(this, eventArgs);
            viewChanged?.Invoke(this, new PatientListViewChangedEventArgs(PatientListViewChangedReason.PatientChanged, eventArgs));
        }

        private void OnRefreshAdvised(RefreshAdvisedEventArgs args)
        {
            // Only a server reconnect forces a refresh. Other refresh reasons leave the cache as
            // it is.
            if (!args.Reason.HasFlag(DataIntegrityRefreshTriggerReason.ServerReconnect))
            {
                return;
            }

            var eventArgs = new PatientListPatientChangedEventArgs((IPatientModel?)null, PatientListPatientChangedReason.NoReason);
            patientChanged?.Invoke(this, eventArgs);
            // Patient listeners are told before the cache is cleared. View listeners are told
            // after it, so they reload from an empty cache.
            InternalClearCache(true);
            viewChanged?.Invoke(this,
                new PatientListViewChangedEventArgs(PatientListViewChangedReason.DataRefreshed,
                    eventArgs));
        }
        #endregion

        #region misc

        public FilterInfo ParseSearchText(string searchText, IUserModel? attendingDoctor, bool? deleteFlag)
        {
            return PatientListDataProviderUtilities.BuildFilterInfo(searchText, attendingDoctor, deleteFlag, _localeInfo);
        }
        #endregion

        #region IDataProvider implementation
        public async Task<IPatientModel?> GetItemByGuidAsync(Guid guid, CancellationToken cancellationToken)
        {
            return pm.service().GetByGuid(guid);
        }

        public async Task<IEnumerable<IPatientModel>> GetRangeAsync(int offset, int count, CancellationToken cancellationToken)
        {
            return await FindItemsByQueryInViewAsync(QueryList.Empty(), count, cancellationToken);
        }

        public async Task<int> GetCountAsync(CancellationToken cancellationToken)
        {
            var query = GetSliderQueryList();
            return pm.service().CountByQuery(query, PatientDataPermissions.None);
        }
        public async Task<PatientSliderData[]?> GetSliderDataAsync(CancellationToken cancellationToken)
        {
            var query = GetSliderQueryList();
            var table = _mediaManagementFeatureChecker.IsMediaManagementEnabled ?
                pm.service().GetSliderDataWithImageFlagByQuery(query) :
                FullConvert(pm.service().GetSliderDataByQuery(query));

            return table;
        }
        public async Task<int> GetIndexOfItemAsync(IPatientModel patient, CancellationToken cancellationToken)
        {
            var offset = _pmSettings.PatientListProviderOffset;
            // Clamp the total to the configured cut-off, so the search never walks beyond that
            // many patients even when the count is larger.
            var fullCount = FenterixDataProviderUtilities.Clamp(await GetCountAsync(cancellationToken), _pmSettings.PatientListProviderCutOff);
            var pageCount = _pmSettings.PatientListProviderItemsPerPage;
            var attempts = 0;
            // The search starts at the offset where the previous hit was found, so a repeated
            // lookup near the same place takes only one page. Patients before that offset are
            // never scanned, so an earlier match returns -1.
            while (offset < fullCount)
            {
                var index = 0;
                foreach (var model in await GetRangeAsync(offset, pageCount, cancellationToken))
                {
                    // Reference equality: only the same model instance counts as a match, not an
                    // equal copy.
                    if (model == patient)
                    {
                        // Remember where this hit was found, so the next search starts from that
                        // page.
                        _pmSettings.PatientListProviderOffset = offset;
                        return offset + index;
                    }
                    index++;
                }

                offset += pageCount;

                // After eleven pages the search stops, whatever the remaining count.
                if (++attempts > 10)
                {
                    break; // avoiding infinity loop!
                }
            }

            // On a miss the remembered offset goes back to zero, so the next search starts from
            // the top of the list.
            _pmSettings.PatientListProviderOffset = 0;
            return -1;
        }

        public async Task<IPatientModel?> GetItemByIndexAsync(int index, CancellationToken cancellationToken)
        {
            // Fetches a one-item page at the given position under the current filter. It returns
            // null when the index is past the end.
            var pagedQuery = GetPagedListQueryList(index, 1).Add(_query.ToArray());
            var item = (await pm.service().FindByQueryAsync(pagedQuery, PatientDataPermissions.None, (PatientDataIncludes?)null, cancellationToken: cancellationToken)).FirstOrDefault();
            return item;
        }

        public async Task<IEnumerable<IPatientModel>> FindItemsByQueryInViewAsync(QueryList query, int count, CancellationToken cancellationToken)
        {
            // The caller's query is added to the view's filter only for this one fetch. The copy
            // taken here puts the filter back afterwards.
            var originalQuery = _query.Clone();
            if (query != null)
            {
                _query += query;
            }

            // The page starts at index zero, so only the first count matches are returned.
            var pagedQuery = GetPagedListQueryList(0, count).Add(_query.ToArray());
            var patients = FullConvert(await pm.service().FindByQueryAsync(pagedQuery, PatientDataPermissions.None, (PatientDataIncludes?)null, cancellationToken: cancellationToken));
            _query = originalQuery;
            return patients;
        }
        #endregion

        #region Helpers

        public bool IsPartOfView(IPatientModel patient)
        {
            return PatientViewUtilities.IsPatientMatchingLightQueryConditions(patient, _query, _localeInfo);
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
            // Only the first call runs the cleanup, so Dispose can be called more than once, even
            // from several threads.
            if (Interlocked.Increment(ref _disposedCounter) > 1)
            {
                return;
            }

            // The flag is cleared before the subscriptions are removed.
            _subscribed = false;
            _subscriptions.RemoveAll();
        }
        #endregion

        private int Compare(IPatientModel patientA, IPatientModel patientB, OrderBy order)
        {
            return PatientViewUtilities.Compare(patientA, patientB, order, _localeInfo);
        }

        #endregion
    }
}
