/*
 * Groups frame-level event types with their payloads: closing a frame, releasing viewsets, and
 * rotating or mirroring a frame. Each payload is set once in its constructor and names its subject
 * only by guid, so handlers must look up any frame state themselves.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Media frame events
    /// </summary>
    public class MediaFrameEvents
    {
        public class MediaFrameClosedEvent : FenterixEvent<MediaFrameClosedEventArgs>
        {
        }

        /// <summary>
        /// Eventargs for MediaFrameClosedEvent
        /// </summary>
        public class MediaFrameClosedEventArgs : EventArgs
        {
            /// <summary>
            /// Stores the caller's list reference as given, so changes the caller makes to that
            /// list later stay visible to handlers.
            /// </summary>
            public MediaFrameClosedEventArgs(Guid mediaGuidOfClosedFrame, IList<Guid> mediaGuidsToRelease)
            {
                MediaGuidOfClosedFrame = mediaGuidOfClosedFrame;
                MediaGuidsToRelease = mediaGuidsToRelease;
            }

            public Guid MediaGuidOfClosedFrame { get; private set; }

            public IList<Guid> MediaGuidsToRelease { get; private set; }
        }

        /// <summary>
        /// Raised if all viewsets near target frame can be removed from memory.
        /// </summary>
        public class ViewsetReadyToBeRemovedEvent : FenterixEvent<ViewsetReadyToBeRemovedEventArgs>
        {
        }

        /// <summary>
        /// Eventarguments for ViewsetReadyToBeRemovedEvent
        /// </summary>
        public class ViewsetReadyToBeRemovedEventArgs : EventArgs
        {
            /// <summary>
            /// Carries only the viewset guid; which frames the viewset belonged to is not part of
            /// the payload.
            /// </summary>
            public ViewsetReadyToBeRemovedEventArgs(Guid viewsetGuid)
            {
                ViewsetGuid = viewsetGuid;
            }

            public Guid ViewsetGuid { get; private set; }
        }

        /// <summary>
        /// Media Frame rotated event
        /// </summary>
        public class MediaFrameRotatedEvent : FenterixEvent<MediaFrameChangedEventArgs>
        {
        }

        /// <summary>
        /// Shares MediaFrameChangedEventArgs with the rotated event, so one handler method can
        /// subscribe to both; the payload does not say which change happened.
        /// </summary>
        public class MediaFrameMirroredEvent : FenterixEvent<MediaFrameChangedEventArgs>
        {
        }

        public class MediaFrameChangedEventArgs : EventArgs
        {
            public MediaFrameChangedEventArgs(Guid mediaGuid)
            {
                MediaGuid = mediaGuid;
            }

            public Guid MediaGuid { get; private set; }
        }
    }
}
