/*
 * Groups media frames by the region keys their root lists, then reads them back in fixed region
 * orders for upper, lower or combined views. Add files each frame under every region it names, or
 * into a separate unassigned list when it names none. The Get methods walk a key array, fetch each
 * region's list sorted newest first, and append frames not already present by Guid, optionally
 * finishing with the unassigned frames. Sorting happens in place on the stored lists during reads,
 * so reading also changes the stored order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    internal class OralCavityGroup : IMediaBaseModelCollection
    {
        #region Members

        /// <summary>
        /// Maps a region key to the frames naming it; a frame with several regions sits in several
        /// lists. Lists are created holding their first frame, so none is empty.
        /// </summary>
        private readonly Dictionary<string, List<IMediaFrameModel>> _teeth =
            new Dictionary<string, List<IMediaFrameModel>>();

        /// <summary>
        /// Frames whose root has no regions, kept once each (by Contains) and appended last when a
        /// read asks for unknown items.
        /// </summary>
        private readonly List<IMediaFrameModel> _withoutAnatomicRegion = new List<IMediaFrameModel>();

        #endregion

        #region IMediaBaseModelCollection

        /// <summary>
        /// Explicit interface entry point; all filing logic lives in the private Add.
        /// </summary>
        void IMediaBaseModelCollection.Add(IMediaFrameModel item)
        {
            Add(item);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The key order here sets the output order; a frame listed under two keys appears only at
        /// the first key reached, and unassigned frames follow only when addUnknownItems is true.
        /// </summary>
        internal List<IMediaFrameModel> GetTopItems(bool addUnknownItems = false)
        {
            var upperTeeth = new[]
            {
                "18",
                "55",
                "17",
                "54",
                "16",
                "15",
                "14",
                "53",
                "13",
                "52",
                "12",
                "51",
                "11",
                "21",
                "61",
                "22",
                "62",
                "23",
                "63",
                "24",
                "25",
                "26",
                "64",
                "27",
                "65",
                "28"
            };

            var result = new List<IMediaFrameModel>();
            GetTeethForAnatomicRegions(upperTeeth, result, addUnknownItems);
            return result;
        }

        internal IList<IMediaFrameModel> GetAnatomicOrderedItems()
        {
            var allTeethNumbers = new[]
            {
                "18",
                "55",
                "48",
                "85",
                "17",
                "54",
                "47",
                "84",
                "16",
                "46",
                "15",
                "45",
                "14",
                "44",
                "53",
                "13",
                "83",
                "43",
                "12",
                "52",
                "82",
                "42",
                "51",
                "11",
                "81",
                "41",
                "21",
                "61",
                "31",
                "71",
                "22",
                "62",
                "32",
                "72",
                "23",
                "63",
                "33",
                "73",
                "24",
                "34",
                "25",
                "35",
                "26",
                "36",
                "64",
                "27",
                "74",
                "37",
                "65",
                "28",
                "75",
                "38"
            };
            // Copied into a List before the walk; the walk itself accepts any sequence, so the
            // array order is what matters.
            var teethToTreat = new List<string>();
            teethToTreat.AddRange(allTeethNumbers);
            var result = new List<IMediaFrameModel>();
            // Always passes true, so unlike the top and bottom reads this one always ends with the
            // unassigned frames.
            GetTeethForAnatomicRegions(teethToTreat, result, true);
            return result;
        }

        /// <summary>
        /// Mirrors GetTopItems with the lower key set; the same first-key-wins and optional
        /// unassigned tail apply.
        /// </summary>
        internal List<IMediaFrameModel> GetBottomItems(bool addUnknownItems = false)
        {
            var lowerTeeth = new[]
            {
                "48",
                "85",
                "47",
                "84",
                "46",
                "45",
                "44",
                "83",
                "43",
                "82",
                "42",
                "81",
                "41",
                "31",
                "71",
                "32",
                "72",
                "33",
                "73",
                "34",
                "35",
                "36",
                "74",
                "37",
                "75",
                "38"
            };
            var result = new List<IMediaFrameModel>();
            GetTeethForAnatomicRegions(lowerTeeth, result, addUnknownItems);
            return result;
        }

        private void Add(IMediaFrameModel item)
        {
            // An item with no regions goes to the unassigned list. A null region collection has
            // nothing further to store.
            if (item.MediaRoot.ClassicRegions.IsNullOrEmpty() && !_withoutAnatomicRegion.Contains(item))
                _withoutAnatomicRegion.Add(item);
            if (item.MediaRoot.ClassicRegions == null)
                return;
            foreach (var region in item.MediaRoot.ClassicRegions)
            {
                List<IMediaFrameModel> list;
                // Re-adding a frame already under this key is ignored, so repeated Add calls do
                // not duplicate entries.
                if (_teeth.TryGetValue(region, out list))
                {
                    if (!list.Contains(item))
                        list.Add(item);
                }
                else
                {
                    list = new List<IMediaFrameModel> {item};
                    _teeth.Add(region, list);
                }
            }
        }

        /// <summary>
        /// Returns every stored frame not in modelsToExcept, region lists first, then unassigned.
        /// There is no de-duplication, so a frame filed under two regions appears twice.
        /// </summary>
        private IEnumerable<IMediaFrameModel> GetAllMediaFrameModelsExcept(
            IEnumerable<IMediaFrameModel> modelsToExcept)
        {
            //Convert list of media node models to handle ListA.Contains(OperationMediaModel) logic
            var exceptionList = modelsToExcept.ToList();
            var list = new List<IMediaFrameModel>();
            foreach (var allMediaFrameModels in _teeth)
            {
                foreach (var item in allMediaFrameModels.Value)
                {
                    if (!exceptionList.Contains(item))
                        list.Add(item);
                }
            }

            foreach (var item in _withoutAnatomicRegion)
            {
                if (!exceptionList.Contains(item))
                    list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Appends into the caller's collection. Duplicates are detected by Guid with a linear All
        /// scan per frame, so the cost grows with the square of the result size.
        /// </summary>
        private void GetTeethForAnatomicRegions(IEnumerable<string> anatomicRegionNames,
            ICollection<IMediaFrameModel> photoStatusList, bool addUnknownItems = false)
        {
            foreach (var teethNumber in anatomicRegionNames)
            {
                var teethItems = GetToothByRegion(teethNumber);
                // A key with no stored frames yields null and is simply skipped.
                if (teethItems != null)
                {
                    foreach (var tooth in teethItems)
                    {
                        // Null entries are skipped rather than causing a Guid access failure.
                        if (tooth == null) continue;
                        if (photoStatusList.All(t => t.Guid != tooth.Guid))
                            photoStatusList.Add(tooth);
                    }
                }
            }

            if (addUnknownItems)
                foreach (var tooth in _withoutAnatomicRegion)
                {
                    if (tooth == null) continue;
                    if (photoStatusList.All(t => t.Guid != tooth.Guid))
                        photoStatusList.Add(tooth);
                }
        }

        private IEnumerable<IMediaFrameModel> GetToothByRegion(string regionName)
        {
            List<IMediaFrameModel> photoStatusListItem;
            if (_teeth.TryGetValue(regionName, out photoStatusListItem))
            {
                // A single-frame list needs no ordering and is returned as is.
                if (photoStatusListItem.Count <= 1)
                    return photoStatusListItem;
                // Sorts the stored list itself, so later reads and GetAllMediaFrameModelsExcept
                // see the sorted order.
                photoStatusListItem.Sort(MediaRootsSortComparer);
                return photoStatusListItem;
            }
            return null;
        }

        #region MediaRootsSortComparer creation time stamp

        /// <summary>
        /// Orders newest first, breaking equal timestamps by ascending Guid so ties still sort in a
        /// fixed order.
        /// </summary>
        private int MediaRootsSortComparer(IMediaFrameModel root1, IMediaFrameModel root2)
        {
            if (root1.MediaRoot.CreationTimeStamp == root2.MediaRoot.CreationTimeStamp)
            {
                return root1.Guid.CompareTo(root2.Guid);
            }
            else
            {
                // Negating reverses ascending order: for root1 at 10:00 and root2 at 09:00,
                // Compare gives a positive value, negated to negative, so root1 comes first.
                return -DateTime.Compare(root1.MediaRoot.CreationTimeStamp, root2.MediaRoot.CreationTimeStamp);
            }
        }

        #endregion

        #endregion
    }
}
