/*
 * Event type and payload announcing that a media frame property changed, identified only by its
 * name string.
 */
using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    public class MediaFramePropertyChangedEvents
    {
        public class MediaFramePropertyChangedEvent : FenterixEvent<MediaFramePropertyChangedEventEventArgs>
        {
        }

        /// <summary>
        /// The payload has no frame guid, so handlers cannot tell from it alone which frame
        /// changed.
        /// </summary>
        public class MediaFramePropertyChangedEventEventArgs : EventArgs
        {
            public MediaFramePropertyChangedEventEventArgs(string propertyName)
            {
                PropertyName = propertyName;
            }

            /// <summary>
            /// Name of the changed property.
            /// </summary>
            public string PropertyName { get; private set; }
        }
    }
}
