/*
 * Keeps the alphabet-slider group counts in step with single patient additions and removals, under
 * the same lock as the other internal data. Each group holds a key and how many patients fall
 * under it. Removal decrements a group and drops empty ones, while addition increments an existing
 * group or creates one and re-sorts. The static constructor sets the default filter and sort, and
 * a helper measures inclusive request ranges.
 */
namespace VelnoLin.Business.PatientManagement.PatientList
{
    using Contracts.PatientList;
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Contracts;
    using Contracts.Events;
    using VelnoLin.Data.Dto;
    using Tools.Data;
    using Tools.Extensions.Events;
    using Tools.Extensions.Query;
    using Tools.Extensions.Query.Contracts;

    public sealed partial class PatientListDataProvider : IPatientListDataProvider
    {
        #region Private Methods

        private void RemoveFromSliderData(string letter)
        {
            // Holding the shared lock keeps readers of _sliderData from seeing a half-updated
            // array.
            lock (_internalDataAccessLocker)
            {
                if (_sliderData != null)
                {
                    for (int i = 0; i < _sliderData.Length; i++)
                    {
                        var item = _sliderData[i];

                        if (item.GroupKey == letter)
                        {
                            // A count already at zero is not decremented further, so counts never
                            // go negative.
                            if (item.GroupCount > 0)
                            {
                                item.GroupCount = item.GroupCount - 1;
                                // Writing item back into the slot matters if the element type is a
                                // struct, because item would then be a copy.
                                _sliderData[i] = item;
                            }

                            break;
                        }
                    }

                    // This filter drops every group whose count is zero or less, not only the one
                    // just changed. For example, with A=1 and B=3, removing "A" leaves just [B=3].
                    _sliderData = _sliderData.Where(item => item.GroupCount > 0).ToArray();
                }
            }
        }

        private void AddToSliderData(string letter)
        {
            lock (_internalDataAccessLocker)
            {
                // A null _sliderData means there are no groups yet, so the call does nothing.
                if (_sliderData != null)
                {
                    Boolean bFound = false;

                    for (int i = 0; i < _sliderData.Length; i++)
                    {
                        var item = _sliderData[i];

                        if (item.GroupKey == letter)
                        {
                            bFound = true;

                            int nOldCount = item.GroupCount;

                            item.GroupCount = nOldCount + 1;

                            _sliderData[i] = item;

                            break;
                        }
                    }

                    if (bFound == false)
                    {
                        string strSortColumn = _sortInfo.Column;

                        var sl = _sliderData.Append(new PatientSliderData { GroupKey = letter, GroupCount = 1 });

                        // A new group is ordered by its GroupKey string with invariant-culture
                        // comparison, in the current sort direction.
                        if (strSortColumn == "LastName" ||
                            strSortColumn == "FirstName" ||
                            strSortColumn == "CardId")
                        {
                            this._sliderData = _sortInfo.Direction == ListSortDirection.Ascending
                                ? sl.OrderBy(pp => pp.GroupKey, StringComparer.InvariantCulture).ToArray()
                                : sl.OrderByDescending(pp => pp.GroupKey, StringComparer.InvariantCulture).ToArray();
                        }
                        else if (strSortColumn == "BirthDate" ||
                                 strSortColumn == "LatestMediaDate")
                        {
                            // Date columns also compare GroupKey as a plain string here.
                            this._sliderData = _sortInfo.Direction == ListSortDirection.Ascending
                                ? sl.OrderBy(pp => pp.GroupKey, StringComparer.InvariantCulture).ToArray()
                                : sl.OrderByDescending(pp => pp.GroupKey, StringComparer.InvariantCulture).ToArray();
                        }

                    }
                }
            }
        }

        static PatientListDataProvider()
        {
            DEFAULT_FILTER_INFO = new FilterInfo(string.Empty, null, false);
            // The default sort is by LastName, ascending.
            DEFAULT_SORT_INFO = new SortInfo("LastName", ListSortDirection.Ascending);
        }

        #endregion

        #region Static

        /// <summary>
        /// Both ends of the range are inclusive, so requestedFrom=2 and requestedTo=5 gives 4.
        /// </summary>
        private static int GetRangeLength(ref RequestRange range)
        {
            return range.requestedTo - range.requestedFrom + 1;
        }

        #endregion
    }
}
