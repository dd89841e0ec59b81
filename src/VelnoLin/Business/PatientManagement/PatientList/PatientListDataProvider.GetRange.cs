/*
 * Serves windows of patient models to a paged list from a cached buffer in _data, whose first item
 * sits at position _dataIndex. A request lying fully inside the buffer is sliced under
 * _internalDataAccessLocker. Otherwise a padded range is computed, fetched from
 * _patientCompactDataService outside the lock and mapped through GetModel. The result either
 * replaces the buffer or is joined onto the side it touches. The query captured before the fetch
 * is compared afterwards, so a result for a replaced query is dropped by throwing
 * OperationCanceledException.
 */
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    /// <summary>
    /// Serves as data source for a list of patient models
    /// You probably should not use this directly
    /// See <see cref="IPatientListDataProvider"/>
    /// </summary>
    public sealed partial class PatientListDataProvider : IPatientListDataProvider, IDataProvider<IPatientModel>, IDisposable
    {
        public async Task<IEnumerable<IPatientModel>> GetRangeAsync(int offset, int count, CancellationToken cancellationToken)
        {
            // True when the fetched range adjoins the buffer and must be merged into it rather
            // than replace it.
            var isFinished = false;
            // Without a buffer the raw request is fetched as is.
            var pageIndex = offset;
            var pageSize = count;

            await EnsureEventSubscriptions(cancellationToken).ConfigureAwait(false);

            IQueryList query;
            lock (_internalDataAccessLocker)
            {
                // Captured so the check after the fetch can tell whether the query was swapped
                // meanwhile.
                query = _query;

                // Cache hit: the whole requested range already sits in the buffer, so no fetch is
                // made.
                if (_data != null && offset >= _dataIndex && offset + count <= _dataIndex + _data.Length)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return _data.Skip(offset - _dataIndex).Take(count).ToArray();
                }

                if (_data != null)
                {
                    var dataFrom = _dataIndex;
                    var dataTo = _dataIndex + _data.Length - 1;

                    var requestedFrom = offset;
                    var requestedTo = offset + count - 1;

                    int GetRangeLength() => requestedTo - requestedFrom + 1;

                    if (_count.HasValue)
                    {
                        // When the total is known, the range is padded with 40 extra items away
                        // from whichever end of the list it touches, or 20 on each side in the
                        // middle, clamped to 0 and _count - 1.
                        if (requestedFrom == 0)
                        {
                            requestedTo = Math.Min(_count.Value - 1, requestedTo + 40);
                        }
                        else if (requestedTo == _count - 1)
                        {
                            requestedFrom = Math.Max(0, requestedFrom - 40);
                        }
                        else
                        {
                            requestedFrom = Math.Max(0, requestedFrom - 20);
                            requestedTo = Math.Min(_count.Value - 1, requestedTo + 20);
                        }
                    }

                    // Example: buffer 200..299, _count 1000, request offset 190 count 20 pads to
                    // 170..229; its end falls in the buffer, so it is cut to 170..199, then
                    // stretched back to 100 items, giving 100..199.
                    if (requestedTo >= dataFrom && requestedTo <= dataTo)
                    {
                        requestedTo = dataFrom - 1;

                        if (GetRangeLength() < 100)
                        {
                            requestedFrom = requestedFrom - (100 - GetRangeLength());

                            if (requestedFrom < 0)
                            {
                                requestedFrom = 0;
                            }
                        }

                        isFinished = true;
                    }
                    else if (requestedFrom <= dataTo && requestedFrom >= dataFrom)
                    {
                        // Only the part after the buffer is fetched, stretched forward to 100
                        // items when the total is known.
                        requestedFrom = dataTo + 1;

                        if (GetRangeLength() < 100 && _count.HasValue)
                        {
                            requestedTo = requestedTo + (100 - GetRangeLength());

                            if (requestedTo > _count - 1)
                            {
                                requestedTo = _count.GetValueOrDefault() - 1;
                            }
                        }

                        isFinished = true;
                    }

                    pageIndex = requestedFrom;
                    pageSize = GetRangeLength();
                }
            }

            cancellationToken.ThrowIfCancellationRequested();

            var dataCompact = await _patientCompactDataService.GetPatientsAsync(pageIndex, pageSize, query, cancellationToken).ConfigureAwait(false);

            var safeCompactData = dataCompact
                .Select(GetModel)
                .ToArray();

            cancellationToken.ThrowIfCancellationRequested();

            lock (_internalDataAccessLocker)
            {
                // A different query means these rows belong to an outdated list, so they are
                // discarded.
                if (_query != query)
                {
                    throw new OperationCanceledException();
                }

                if (!isFinished)
                {
                    _data = safeCompactData;
                    _dataIndex = pageIndex;
                }
                else
                {
                    int takeOffset = offset;
                    int takeEnd = offset + count - 1;

                    if (pageIndex < _dataIndex)
                    {
                        // The fetched block ends where the buffer begins, so it is prepended and
                        // the tail is trimmed to take items.
                        var take = Math.Max(5000, pageIndex - takeEnd + 1);

                        _data = safeCompactData
                            .Concat(_data ?? new IPatientModel[0])
                            .Take(take)
                            .ToArray();
                        _dataIndex = pageIndex;
                    }
                    else
                    {
                        var current = _data?.Length ?? 0;
                        var futureLength = current + safeCompactData.Length;
                        int length = Math.Max(5000, count);

                        // Items beyond max(5000, count) are dropped from the front, but skip never
                        // passes offset, so the requested start stays in the buffer; _dataIndex
                        // moves forward by the same amount.
                        var from = futureLength > length ? futureLength - length : 0;
                        var skip = Math.Min(from, takeOffset - _dataIndex);

                        _data = (_data ?? new IPatientModel[0])
                            .Concat(safeCompactData)
                            .Skip(skip)
                            .ToArray();
                        _dataIndex = _dataIndex + skip;
                    }
                }
            }

            lock (_internalDataAccessLocker)
            {
                // Sliced relative to the updated _dataIndex, which still covers offset in every
                // branch above.
                return _data?.Skip(offset - _dataIndex).Take(count).ToArray();
            }
        }
    }
}
