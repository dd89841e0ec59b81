/*
 * Message carrying a set of media GUIDs and whether they were deleted or restored; the private
 * setters mean only the constructor assigns either value.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    public class MediaDeleteNotification
    {
        public MediaDeleteNotification(IEnumerable<Guid> mediaList, MediaDeleteAction action)
        {
            MediaList = mediaList;
            Action = action;
        }

        public IEnumerable<Guid> MediaList { get; private set; }

        public MediaDeleteAction Action { get; private set; }
    }

    public enum MediaDeleteAction
    {
        Deleted,
        Restored
    }
}
