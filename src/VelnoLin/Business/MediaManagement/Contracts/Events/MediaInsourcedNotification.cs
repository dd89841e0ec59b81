/*
 * Message holding the root media GUID of an insourcing event, fixed at construction.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    public class MediaInsourcedNotification
    {
        public MediaInsourcedNotification(Guid rootMedia)
        {
            RootMedia = rootMedia;
        }

        public Guid RootMedia { get; private set; }
    }
}
