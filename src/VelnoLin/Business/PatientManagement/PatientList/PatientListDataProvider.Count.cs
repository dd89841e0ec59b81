/*
 * Returns the patient count for the current query and caches it in _count. Both fields are read
 * and written under _internalDataAccessLocker, but the lock is released while the service counts.
 * Afterward the count is stored only if _query is still the same instance that was taken before
 * the call; otherwise OperationCanceledException is thrown.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.PatientList
{
	public sealed partial class PatientListDataProvider
	{
		/// <inheritdoc />
		public async Task<int> GetCountAsync(CancellationToken cancellationToken)
		{
            await EnsureEventSubscriptions(cancellationToken).ConfigureAwait(false);

            IQueryList query;
            int count;
            lock (_internalDataAccessLocker)
            {
                // The query is copied here so that the reference comparison after the await can
                // tell whether it was replaced in the meantime.
                query = _query;
                if (_count.HasValue)
                {
                    return _count.Value;
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
            count = await _patientCompactDataService.GetPatientCountAsync(query, cancellationToken).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            lock (_internalDataAccessLocker)
            {
                // incase query has change
                if (query == _query)
                    _count = count;
                else
                    throw new OperationCanceledException();
            }
            return count;
		}
	}
}
