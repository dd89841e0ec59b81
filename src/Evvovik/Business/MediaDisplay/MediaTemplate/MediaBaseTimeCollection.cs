/*
 * Groups media frames by the calendar day of their root's creation time, filling one new T
 * collection per day and returning them newest day first. Each frame is stored only once, and the
 * day key is the negated whole-day count of the timestamp, so Count equals the number of groups
 * GenerateTimeGroups would build.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    internal class MediaBaseTimeCollection<T> where T : IMediaBaseModelCollection, new()
    {
        private readonly List<IMediaFrameModel> _items = new List<IMediaFrameModel>();

        internal int Count
        {
            get
            {
                var sorter = new List<int>();

                foreach (var item in _items)
                {
                    // Days of a TimeSpan built from a DateTime's ticks is the number of whole days
                    // since DateTime.MinValue, so frames on the same date share one key.
                    var t = -TimeSpan.FromTicks(item.MediaRoot.CreationTimeStamp.Ticks).Days;
                    if (!sorter.Contains(t))
                    {
                        sorter.Add(t);
                    }
                }
                return sorter.Count;
            }
        }

        internal void Add(IMediaFrameModel item)
        {
            if (!_items.Contains(item))
            {
                _items.Add(item);
            }
        }

        internal List<T> GenerateTimeGroups()
        {
            var itemLists = new Dictionary<int, T>();

            foreach (var item in _items)
            {
                // Negated so the ascending sort below puts later days first: days 738001 and
                // 738000 become -738001 and -738000, and -738001 sorts first.
                var timeStamp = -TimeSpan.FromTicks(item.MediaRoot.CreationTimeStamp.Ticks).Days;
                if (itemLists.TryGetValue(timeStamp, out T list))
                {
                    list.Add(item);
                }
                else
                {
                    list = new T();
                    itemLists.Add(timeStamp, list);
                    list.Add(item);
                }
            }

            var axis = itemLists.Keys.ToList();
            axis.Sort();
            var groups = new List<T>();

            foreach (var i in axis)
            {
                groups.Add(itemLists[i]);
            }

            return groups;
        }

        internal bool Contains(IMediaFrameModel mediaFrameModel)
        {
            return _items.Contains(mediaFrameModel);
        }

        internal bool Contains(IMediaBaseModel mediaBaseModel)
        {
            return _items.Any(x => x.MediaRoot == mediaBaseModel);
        }

        internal void Remove(IMediaFrameModel mediaFrameModel)
        {
            _items.Remove(mediaFrameModel);
        }

        internal void Remove(IMediaBaseModel mediaBaseModel)
        {
            // ToList copies the matches first, so removing from _items does not disturb the
            // enumeration; every frame with this root is removed.
            foreach (var mediaFrameModel in _items.Where(x => x.MediaRoot == mediaBaseModel).ToList())
            {
                _items.Remove(mediaFrameModel);
            }
        }
    }
}
#pragma warning restore 1591
