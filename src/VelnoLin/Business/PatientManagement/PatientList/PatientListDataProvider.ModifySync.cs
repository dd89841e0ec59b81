/*
 * Keeps the cached slice of the patient list (`_data`, which starts at overall position
 * `_dataIndex` in a list of `_count` items) and the slider letter counts in step when one patient
 * model is replaced by an edited version. `SmartApplyModify` checks under a lock whether the old
 * and new versions match the current query. It then either adds or removes the item, or moves it
 * inside, into or out of the cached window. When it moves the item, it shifts `_dataIndex` so the
 * window still lines up with the same overall positions.
 */
using System;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    public sealed partial class PatientListDataProvider : IPatientListDataProvider, IDisposable
    {
        #region Public Properties

        #region SortInfo
        ///<inheritdoc cref="IPatientListDataProvider"/>
        public SortInfo SortInfo { get => _sortInfo; set => ApplySortInfo(value); }
        #endregion
        #endregion

        #region Private Members

        #region Smart Cache Sync
        /// <summary>
        /// Returns true when the cache was brought up to date here. If neither version matches the
        /// query, nothing is touched and the result is false.
        /// </summary>
        private bool SmartApplyModify(IPatientModel newItemModel, IPatientModel oldItemModel)
        {
            // One lock covers every read and write of `_data`, `_dataIndex`, `_count` and the
            // slider data, so they never disagree mid-update.
            lock (_internalDataAccessLocker)
            {
                var syncResult = false;
                // Column and query are read once, so every branch below works with the same sort
                // and filter.
                var columnName = SortInfo.Column;
                var query = _query;
                // A result of 0 means the edit did not change the item's sort position.
                var compareResult = Compare(newItemModel, oldItemModel, query.QueryOrderDirection);

                var wasOldInRange = PatientListDataProviderUtilities.IsQueryMatching(oldItemModel, query, _localeInfo);
                var isNowInRange = PatientListDataProviderUtilities.IsQueryMatching(newItemModel, query, _localeInfo);

                // The item is entering or leaving the result set, so the total count changes.
                if (wasOldInRange != isNowInRange)
                {
                    // The whole list is held when the window starts at 0 and holds all items, e.g.
                    // `_count` 5 and `_data.Length` 5.
                    if (_dataIndex == 0 && _data.Length == _count)
                    { //The whole list is cached.
                        if (isNowInRange)
                        { //Old is not in range anymore, and new is in range.
                            AddToSliderData(PatientListDataProviderUtilities.GetShortLetter(newItemModel, columnName, _localeInfo));
                            // Rather than computing an insert index, the extended array is rebuilt
                            // through `ApplyQuery`.
                            _data = PatientListDataProviderUtilities.ApplyQuery(_data.Append(newItemModel).AsParallel(), query, _localeInfo).ToArray();
                            _count = _count + 1;
                        }
                        else
                        { //Old is in range, and new is not.
                            RemoveFromSliderData(PatientListDataProviderUtilities.GetShortLetter(oldItemModel, columnName, _localeInfo));
                            _data = PatientListDataProviderUtilities.ApplyQuery(PatientListDataProviderUtilities.Remove(_data.AsParallel(), newItemModel), query, _localeInfo).ToArray();
                            _count = _count - 1;
                        }
                        syncResult = true;
                    }
                    else if (isNowInRange)
                    {
                        // With only part of the list cached, placement against the window is left
                        // to the helper, whose result is returned as is.
                        syncResult = SmartInsertInCache(newItemModel, columnName, query);
                    }
                    else
                    {
                        syncResult = SmartRemoveFromCache(oldItemModel, columnName, query);
                    }
                }
                else if (isNowInRange)
                { //Both old and new items are in range.
                    // Slider counts are keyed by the short letter of the sort column, so the old
                    // letter is taken out and the new one added even when both are the same.
                    RemoveFromSliderData(PatientListDataProviderUtilities.GetShortLetter(oldItemModel, columnName, _localeInfo));
                    AddToSliderData(PatientListDataProviderUtilities.GetShortLetter(newItemModel, columnName, _localeInfo));

                    if (compareResult == 0)
                    { //The sort position did not change.
                        var dataProviderIndexOfItem = PatientListDataProviderUtilities.IndexOf(_data, oldItemModel);
                        // -1 means the old item lies outside the cached slice, so nothing is
                        // replaced and the result stays false.
                        if (dataProviderIndexOfItem != -1)
                        {
                            _data[dataProviderIndexOfItem] = newItemModel;
                            syncResult = true;
                        }
                    }
                    else
                    {
                        var direction = query.QueryOrderDirection;
                        var dataItemSample = _data.FirstOrDefault();
                        var dataLastItemSample = _data.LastOrDefault();

                        // An empty slice with a count of 0 means an empty list, so the new item
                        // becomes its only entry. Otherwise the cache is dropped through
                        // `InternalClearCache`.
                        if (dataItemSample == null || dataLastItemSample == null)
                        {
                            if (_count == 0)
                            {
                                _data = new[] { newItemModel };
                                _count = 1;
                            }
                            else
                            {
                                InternalClearCache(true);
                            }
                            syncResult = true;
                        }
                        else if (Compare(newItemModel, dataItemSample, direction) == -1)
                        { //New item is placed before the cached range.
                            // The window already starts at the list head, so the new item becomes
                            // its first entry and the old entry is taken out.
                            if (_dataIndex == 0)
                            {
                                _data = new[] { newItemModel }.Concat(PatientListDataProviderUtilities.Remove(_data.AsParallel().AsOrdered(), oldItemModel)).ToArray();
                                syncResult = true;
                            }
                            else if (Compare(oldItemModel, dataItemSample, direction) != -1)
                            {
                                // The old item lay inside the window, so its entry is taken out of
                                // the slice.
                                if (Compare(oldItemModel, dataLastItemSample, direction) != 1)
                                {
                                    _data = PatientListDataProviderUtilities.ApplyQuery(PatientListDataProviderUtilities.Remove(_data.AsParallel(), newItemModel), query, _localeInfo).ToArray();
                                }
                                _dataIndex++;
                                syncResult = true;
                            }
                        }
                        else if (Compare(newItemModel, dataLastItemSample, direction) == 1)
                        { //New item is placed after the cached range.
                            // The window reaches the end of the list, so the item can be appended
                            // after the old entry is removed.
                            if (_dataIndex + _data.Length == _count)
                            {
                                var wasCached = PatientListDataProviderUtilities.IndexOf(_data, newItemModel) >= 0;
                                _data = Enumerable.Append(PatientListDataProviderUtilities.Remove(_data.AsParallel().AsOrdered(), oldItemModel), newItemModel).ToArray();
                                if (!wasCached)
                                {
                                    _dataIndex--;
                                }
                                syncResult = true;
                            }
                            else if (Compare(oldItemModel, dataLastItemSample, direction) != 1)
                            {
                                // The old item was before the window, so one fewer item now
                                // precedes it. For example, `_dataIndex` goes from 10 to 9.
                                if (Compare(oldItemModel, dataItemSample, direction) == -1)
                                {
                                    _dataIndex--;
                                }
                                else
                                {
                                    // The old item sat inside the window and has moved past its
                                    // end, so it is taken out of the slice.
                                    _data = PatientListDataProviderUtilities.ApplyQuery(PatientListDataProviderUtilities.Remove(_data.AsParallel(), newItemModel), query, _localeInfo).ToArray();
                                }
                                syncResult = true;
                            }
                        }
                        else if (Compare(oldItemModel, dataItemSample, direction) == -1 || Compare(oldItemModel, dataLastItemSample, direction) == 1)
                        { //New item is placed inside the cached range, the old one was outside of it.
                            // The new version lands inside the window, so it is added and the
                            // slice is rebuilt through `ApplyQuery`.
                            _data = PatientListDataProviderUtilities.ApplyQuery(_data.Append(newItemModel).AsParallel(), query, _localeInfo).ToArray();
                            // Only an old position before the window lowers the start index; an
                            // old position after the window leaves it unchanged.
                            if (Compare(oldItemModel, dataItemSample, direction) == -1)
                            {
                                _dataIndex--;
                            }
                            syncResult = true;
                        }
                        else
                        {
                            // Both versions lie inside the window, so the entry is replaced and
                            // the slice is rebuilt through `ApplyQuery`.
                            _data = PatientListDataProviderUtilities.ApplyQuery(PatientListDataProviderUtilities.Replace(_data.AsParallel(), newItemModel), query, _localeInfo).ToArray();
                            syncResult = true;
                        }
                    }
                }
                return syncResult;
            }
        }

        #endregion
        #endregion
    }
}
