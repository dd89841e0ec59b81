/*
 * Keeps the patient list's in-memory window of rows and its total count in step with single adds
 * and removals, without running the query again. Each path takes the shared lock and first checks
 * the patient against the current query. It then compares the patient with the first and last
 * cached rows. A patient that sorts before the window shifts `_dataIndex`, one after it only
 * changes `_count`, and one inside it is merged into `_data`. An empty window clears the cache,
 * except for a first insert into a list known to be empty.
 */
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Data;

namespace VelnoLin.Business.PatientManagement.PatientList
{
	public sealed partial class PatientListDataProvider : IPatientListDataProvider
	{
		/// <summary>
		/// Every branch returns true; false only comes from the callers when the patient does not
		/// match the query.
		/// </summary>
		private bool SmartInsertInCache(IPatientModel itemModel, string sortColumn, IQueryList query)
		{
			lock (_internalDataAccessLocker)
			{
				var firstValue = _data.FirstOrDefault();
				var lastValue = _data.LastOrDefault();

				if (firstValue == null || lastValue == null)
				{
					// A count of 0 means the list is known to be empty, so the item becomes the
					// whole cache; a null or non-zero count with no cached rows leaves the window
					// unknown, so everything is cleared.
					if (_count == 0)
					{
						AddToSliderData(PatientListDataProviderUtilities.GetShortLetter(itemModel, sortColumn, _localeInfo));
						_data = new[] { itemModel };
						_count = 1;
						return true;
					}

					InternalClearCache(true);
					return true;
				}

				AddToSliderData(PatientListDataProviderUtilities.GetShortLetter(itemModel, sortColumn, _localeInfo));

				if (Compare(itemModel, firstValue, query.QueryOrderDirection) == -1)
				{
					// At index 0 the window starts at the head of the list, so the item is
					// prepended; otherwise it lies before the window and only moves its offset up
					// by one.
					if (_dataIndex == 0)
					{
						_data = new[] { itemModel }.Concat(_data).ToArray();
						_count++;
						return true;
					}

					_dataIndex++;
					_count++;
					return true;
				}

				if (Compare(itemModel, lastValue, query.QueryOrderDirection) == 1)
				{
					// Appending is only right when the cache holds the whole list; for example, 3
					// cached rows of 3 total at index 0 become 4 of 4.
					if (_dataIndex == 0 && _data.Length == _count)
					{
						_data = _data.Append(itemModel).ToArray();
						_count++;
						return true;
					}

					_count++;
					return true;
				}

				// The item falls inside the window, so it is appended and the query is applied
				// again to sort it into place.
				_data = _data.Append(itemModel).AsParallel().ApplyQuery(query, _localeInfo).ToArray();

				_count++;
				return true;
			}
		}

		private bool SmartRemoveFromCache(IPatientModel itemModel, string sortColumn, IQueryList query)
		{
			lock (_internalDataAccessLocker)
			{
				var firstValue = _data.FirstOrDefault();
				var lastValue = _data.LastOrDefault();

				if (firstValue == null || lastValue == null)
				{
					InternalClearCache(true);
					return true;
				}

				RemoveFromSliderData(PatientListDataProviderUtilities.GetShortLetter(itemModel, sortColumn, _localeInfo));

				// Removing a row that sorts before the window moves the window's offset back by
				// one.
				if (Compare(itemModel, firstValue, query.QueryOrderDirection) == -1)
				{
					_dataIndex--;
					_count--;
					return true;
				}

				if (Compare(itemModel, lastValue, query.QueryOrderDirection) == 1)
				{
					_count--;
					return true;
				}

				_data = _data.AsParallel().AsOrdered().Remove(itemModel).ToArray();
				_count--;
				return true;
			}
		}

		private bool SmartApplyAdd(IPatientModel addedItemModel)
		{
			lock (_internalDataAccessLocker)
			{
				var sortColumn = GetSortColumn(SortInfo);
				var query = _query;

				if (PatientListDataProviderUtilities.IsQueryMatching(addedItemModel, query, _localeInfo))
				{
					return SmartInsertInCache(addedItemModel, sortColumn, query);
				}

				return false;
			}
		}

		private bool SmartApplyRemove(IPatientModel removedItemModel)
		{
			lock (_internalDataAccessLocker)
			{
				var sortColumn = GetSortColumn(SortInfo);
				var query = _query;

				if (PatientListDataProviderUtilities.IsQueryMatching(removedItemModel, query, _localeInfo))
				{
					return SmartRemoveFromCache(removedItemModel, sortColumn, query);
				}

				return false;
			}
		}

		private IPatientModel GetModel(PatientCompactDto dto) => _modelFactory.GetModel(dto);

		/// <summary>
		/// With resetCount false the known total survives; every call here passes true, so the
		/// count becomes unknown.
		/// </summary>
		private void InternalClearCache(bool resetCount = true)
		{
			lock (_internalDataAccessLocker)
			{
				_data = new IPatientModel[0];
				_sliderData = null;

				if (resetCount)
				{
					_count = null;
				}
			}
		}
	}
}
