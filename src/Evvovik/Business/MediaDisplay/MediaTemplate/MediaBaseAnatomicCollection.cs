/*
 * Sorts media frames into groups keyed by each region string of the frame's media root, plus one
 * extra list for frames whose root has no regions, so a frame with several regions lands in
 * several groups. GenerateAnatomicRegionGroups turns the groups into lists ordered by each group's
 * newest creation time, with the region-less list last. Count matches the number of lists that
 * call returns. Contains and Remove search every region group and the region-less list.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    /// <summary>
    /// Collection for sorting the MediaBaseModels by AnatomicRegions.
    /// </summary>
    internal class MediaBaseAnatomicCollection
    {
        private readonly Dictionary<string, AnatomicRegionGroup> _dict = new Dictionary<string, AnatomicRegionGroup>();
        private readonly List<IMediaFrameModel> _withoutAnatomicRegion = new List<IMediaFrameModel>();

        internal int Count
        {
            get
            {
                // Each region key counts as one group, and all region-less frames together count
                // as one more.
                return _dict.Count + (_withoutAnatomicRegion.Count > 0 ? 1 : 0);
            }
        }

        internal void Add(IMediaFrameModel item)
        {
            // Null and empty region lists both end up here; the null check below returns before
            // the loop, while an empty list just runs the loop zero times. Duplicates are kept out
            // of this list only.
            if (item.MediaRoot.ClassicRegions.IsNullOrEmpty() && !_withoutAnatomicRegion.Contains(item))
            {
                _withoutAnatomicRegion.Add(item);
            }

            if (item.MediaRoot.ClassicRegions == null)
            {
                return;
            }

            foreach (var region in item.MediaRoot.ClassicRegions)
            {
                AnatomicRegionGroup anatomicRegionGroup;
                if (_dict.TryGetValue(region, out anatomicRegionGroup))
                {
                    anatomicRegionGroup.Add(item);
                }
                else
                {
                    anatomicRegionGroup = new AnatomicRegionGroup();
                    _dict.Add(region, anatomicRegionGroup);
                    anatomicRegionGroup.Add(item);
                }
            }
        }

        internal List<List<IMediaFrameModel>> GenerateAnatomicRegionGroups()
        {
            var groups = new List<List<IMediaFrameModel>>();

            var values = _dict.Values.ToList();
            // Ascending by each group's latest creation time, so a group whose newest frame is
            // older comes first; a group emptied by Remove reports DateTime.MinValue and comes
            // before all others.
            values.Sort((x1, x2) => DateTime.Compare(x1.LastCreationTimeStamp, x2.LastCreationTimeStamp));

            foreach (var item in values)
            {
                var list = item.Items.ToList();
                groups.Add(list);
            }

            if (_withoutAnatomicRegion.Any())
            {
                // The collection's own region-less list is added rather than a copy, and always as
                // the last entry.
                groups.Add(_withoutAnatomicRegion);
            }

            return groups;
        }

        internal bool Contains(IMediaFrameModel item)
        {
            foreach (var kvp in _dict)
            {
                if (kvp.Value.Contains(item))
                {
                    return true;
                }
            }
            return _withoutAnatomicRegion.Contains(item);
        }

        internal bool Contains(IMediaBaseModel item)
        {
            foreach (var kvp in _dict)
            {
                if (kvp.Value.Contains(item))
                {
                    return true;
                }
            }
            return _withoutAnatomicRegion.Exists(a => a.MediaRoot == item);
        }

        internal void Remove(IMediaFrameModel item)
        {
            // Region keys are never removed here, so a group left empty still counts in Count and
            // yields an empty list from GenerateAnatomicRegionGroups.
            foreach (var kvp in _dict)
            {
                if (kvp.Value.Contains(item))
                {
                    kvp.Value.Remove(item);
                }
            }
            _withoutAnatomicRegion.Remove(item);
        }

        internal void Remove(IMediaBaseModel item)
        {
            foreach (var kvp in _dict)
            {
                if (kvp.Value.Contains(item))
                {
                    kvp.Value.Remove(item);
                }
            }
            // FindAll builds a separate list first, so removing inside ForEach does not change the
            // list being walked; every region-less frame with this root is removed.
            _withoutAnatomicRegion.FindAll(i => i.MediaRoot == item).ToList().ForEach(i => _withoutAnatomicRegion.Remove(i));
        }
    }
}
#pragma warning restore 1591
