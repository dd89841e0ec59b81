/*
 * Returns slider entries for the current query, sort column and direction, and caches them in
 * _sliderData. It uses the same copy-and-compare pattern as the count: the service call runs
 * outside _internalDataAccessLocker, and the array is cached only if _query is unchanged.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.PatientList
{
	public sealed partial class PatientListDataProvider
	{
		async Task<PatientSliderData[]> IPatientListDataProvider.GetSliderDataAsync(CancellationToken cancellationToken)
		{
			var descending = _sortInfo.Direction == ListSortDirection.Descending;
			await EnsureEventSubscriptions(cancellationToken).ConfigureAwait(false);

			IQueryList query;
			string sortProperty;
			PatientSliderData[] result;
			lock (_internalDataAccessLocker)
			{
				query = _query;
				sortProperty = _sortInfo.Column;
				// Any non-null cached array is returned as is, and every caller gets the same
				// instance.
				if (_sliderData != null)
				{
					return _sliderData;
				}
			}

			cancellationToken.ThrowIfCancellationRequested();
			// ToArray turns the service sequence into a concrete array, which is what gets cached
			// and returned.
			result = (await _patientCompactDataService.GetSliderDataAsync(query, sortProperty, descending, cancellationToken)
				.ConfigureAwait(false)).ToArray();
	
			cancellationToken.ThrowIfCancellationRequested();
			// If the query was replaced during the await, the result is thrown away instead of
			// being returned.
			lock (_internalDataAccessLocker)
			{
				// incase query has change
				if (query == _query)
					_sliderData = result;
				else
					throw new OperationCanceledException();
			}
			return result;
		}
	}
}
