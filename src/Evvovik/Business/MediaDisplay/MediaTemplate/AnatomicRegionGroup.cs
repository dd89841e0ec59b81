/*
 * Keeps the media frames of one anatomic region in ascending order of their root's creation time,
 * re-sorting after every add, and exposes the newest time so whole groups can be ordered against
 * each other. Lookups and removals work either by frame or by the media root a frame points to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    #pragma warning disable 1591
    internal class AnatomicRegionGroup
    {
        private readonly List<IMediaFrameModel> _items = new List<IMediaFrameModel>();

        /// <summary>
        /// The last item is the newest because Add keeps the list sorted; an empty group reports
        /// DateTime.MinValue, so it sorts before any group that has items.
        /// </summary>
        internal DateTime LastCreationTimeStamp
        {
            get
            {
                if (_items.Count > 0)
                {
                    return _items[_items.Count - 1].MediaRoot.CreationTimeStamp;
                }
                return DateTime.MinValue;
            }
        }

        internal IEnumerable<IMediaFrameModel> Items
        {
            get
            {
                return _items;
            }
        }

        internal bool Contains(IMediaFrameModel item)
        {
            return _items.Contains(item);
        }

        internal bool Contains(IMediaBaseModel item)
        {
            return _items.Any(x => x.MediaRoot == item);
        }

        internal bool Remove(IMediaFrameModel item)
        {
            return _items.Remove(item);
        }

        internal bool Remove(IMediaBaseModel item)
        {
            // Only the first frame with this root is removed, since FirstOrDefault stops after one
            // Select call; returns false when no frame matches.
            return _items.Where(x => x.MediaRoot == item).Select(mediaFrameModel => _items.Remove(mediaFrameModel)).FirstOrDefault();
        }

        internal void Add(IMediaFrameModel item)
        {
            _items.Add(item);

            if (_items.Count > 1)
            {
                _items.Sort((x1, x2) => DateTime.Compare(x1.MediaRoot.CreationTimeStamp, x2.MediaRoot.CreationTimeStamp));
            }
        }
    }
    #pragma warning restore 1591
}
