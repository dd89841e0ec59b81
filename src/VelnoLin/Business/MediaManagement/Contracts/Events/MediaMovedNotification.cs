/*
 * Message holding the GUIDs of moved media; the list is stored as passed, so later changes to it
 * show through.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    public class MediaMovedNotification
    {
        public MediaMovedNotification(IList<Guid> mediaBaseGuids)
        {
            MediaBaseGuids = mediaBaseGuids;
        }

        public IList<Guid> MediaBaseGuids { get; private set; }
    }
}
