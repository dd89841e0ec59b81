using System;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Occurs when the information of a media has changed.
    /// </summary>
    public class MediaInfoChangedEvent : FenterixEvent<MediaInfoChangedEventArgs>
    {
    }

    /// <summary>
    /// Eventargs for MediaInfoChangedEvent
    /// </summary>
    public class MediaInfoChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only a media Guid and a change kind are sent, so handlers need to reload the data they
        /// want.
        /// </summary>
        public MediaInfoChangedEventArgs(Guid mediaGuid, MediaInfoChangeType mediaInfoChangeType)
        {
            MediaGuid = mediaGuid;
            ChangeType = mediaInfoChangeType;
        }

        /// <summary>
        /// The guid of the media which needs to update.
        /// </summary>
        public Guid MediaGuid { get; }

        /// <summary>
        /// Type of the change.
        /// </summary>
        public MediaInfoChangeType ChangeType { get; }
    }
}
