/*
 * Answers position-based lookups on a patient list: the item at an index, the index of an item,
 * and the first matches of an extra query within the current view. Index lookups first check a
 * cached window (_data, starting at list position _dataIndex) under _internalDataAccessLocker and
 * call the data service only on a miss. The query in effect is captured under the lock before
 * awaiting. If _query has been replaced by the time the service returns,
 * OperationCanceledException is thrown, so a result computed against an older query is not
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement.PatientList;

/// <inheritdoc />
public sealed partial class PatientListDataProvider : IPatientListDataProvider, IDataProvider<IPatientModel>, IDisposable
{
    /// <inheritdoc />
    async Task<IPatientModel?> IDataProvider<IPatientModel>.GetItemByIndexAsync(int index, CancellationToken cancellationToken)
    {
        PatientCompactDto? patientCompactDto;
        IQueryList query;
        lock (_internalDataAccessLocker)
        {
            // Captured under the lock so the service call and the later staleness check use the
            // same query.
            query = _query;

            // check, whether the requested object is already in our cache
            if (index >= _dataIndex && index < _dataIndex + _data.Length)
            {
                // Example: with _dataIndex 100 and 50 cached items, indexes 100–149 hit, and index
                // 120 reads _data[20].
                return _data[index - _dataIndex];
            }
        }

        patientCompactDto = await _patientCompactDataService.TryGetPatientAtIndexAsync(index, query, cancellationToken).ConfigureAwait(false);

        cancellationToken.ThrowIfCancellationRequested();

        // A query replaced during the await means the fetched row belongs to a different filter or
        // order.
        if (query != _query)
        {
            throw new OperationCanceledException();
        }

        // A null from the service, meaning no patient at that index, is returned as null.
        return patientCompactDto == null ? null : GetModel(patientCompactDto);
    }

    /// <inheritdoc />
    async Task<IEnumerable<IPatientModel>> IPatientListDataProvider.FindItemsByQueryInViewAsync(QueryList query, int count, CancellationToken cancellationToken)
    {
        var currentQuery = _query;

        // Both the view's filter and the caller's query must match, and the view's order-by
        // entries are copied so results follow its sort.
        var infiniteQuery = new AndQueryList();
        infiniteQuery.AddSubQueryList(currentQuery);
        infiniteQuery.AddSubQueryList(query);

        foreach (var orderByElement in currentQuery.QueryOrderDirection.OrderByElements)
        {
            infiniteQuery.AddOrderByEntry(orderByElement);
        }

        // Takes the first count matches, starting at offset 0.
        var patients = await _patientCompactDataService.GetPatientsAsync(0, count, infiniteQuery, cancellationToken).ConfigureAwait(false);

        return patients.Select(GetModel).ToArray();
    }

    /// <inheritdoc />
    async Task<int> IDataProvider<IPatientModel>.GetIndexOfItemAsync(IPatientModel patient, CancellationToken cancellationToken)
    {
        IQueryList infiniteQuery;

        int index;
        lock (_internalDataAccessLocker)
        {
            infiniteQuery = _query;

            // check, whether the reqested object is already in our cache
            var indexInCache = PatientListDataProviderUtilities.IndexOf(_data, patient);
            if (indexInCache != -1)
            {
                // Converts the cache position to a list position, e.g. _dataIndex 100 and cache
                // position 5 give 105.
                index = _dataIndex + indexInCache;
                return index;
            }
        }

        index = await _patientCompactDataService.GetIndexOfPatientAsync(patient.Guid, infiniteQuery, cancellationToken).ConfigureAwait(false);

        cancellationToken.ThrowIfCancellationRequested();

        // Same staleness check as in GetItemByIndexAsync.
        if (infiniteQuery != _query)
        {
            throw new OperationCanceledException();
        }

        return index;
    }
}
