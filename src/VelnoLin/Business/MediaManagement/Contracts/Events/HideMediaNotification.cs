/*
 * Message carrying a set of media GUIDs and whether they were hidden or unhidden; the private
 * setters mean only the constructor assigns either value.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    public class HideMediaNotification
    {
        public HideMediaNotification(IEnumerable<Guid> mediaList, HideMediaAction action)
        {
            MediaList = mediaList;
            Action = action;
        }

        public IEnumerable<Guid> MediaList { get; private set; }

        public HideMediaAction Action { get; private set; }
    }

    public enum HideMediaAction
    {
        Hidden,
        UnHidden
    }
}
