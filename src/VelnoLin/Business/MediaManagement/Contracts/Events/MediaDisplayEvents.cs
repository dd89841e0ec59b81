using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Media display events
    /// <remarks>Split into an Event  container and EventArgs to search for Event usages faster</remarks>
    /// </summary>
    public class MediaDisplayEvents
    {
        /// <summary>
        /// Occurs when [current media workspace changed].
        /// </summary>
        public class CurrentMediaWorkspaceChangedEvent : FenterixEvent<CurrentMediaWorkspaceChangedEventArgs>
        {
        }

        /// <summary>
        /// Eventargs for CurrentMediaWorkspaceChangedEvent
        /// </summary>
        public class CurrentMediaWorkspaceChangedEventArgs : FenterixParentedValueChangedEventArgs<IMediaSessionModel, IMediaWorkspaceModel>
        {
            /// <summary>
            /// The parent is the session that owns both the old and the new workspace.
            /// </summary>
            public CurrentMediaWorkspaceChangedEventArgs(IMediaSessionModel parent, IMediaWorkspaceModel oldValue, IMediaWorkspaceModel newValue) : base(parent, oldValue, newValue)
            {
            }
        }

        public class MediaWorkspaceClosedEvent : FenterixEvent<MediaWorkspaceClosedEventArgs>
        {
        }

        /// <summary>
        /// Unlike the other args, this does not derive from EventArgs, and its properties can be
        /// set after it is raised.
        /// </summary>
        public class MediaWorkspaceClosedEventArgs
        {
            public MediaWorkspaceClosedEventArgs(IMediaSessionModel parent, IMediaWorkspaceModel closedWorkspace)
            {
                Parent = parent;
                ClosedWorkspace = closedWorkspace;
            }

            public IMediaSessionModel Parent { get; set; }

            public IMediaWorkspaceModel ClosedWorkspace { get; set; }
        }


        /// <summary>
        /// Occurs when [current media frame changed].
        /// </summary>
        public class CurrentMediaFrameChangedEvent : FenterixEvent<CurrentMediaFrameChangedEventArgs>
        {
        }

        /// <summary>
        /// Eventargs for CurrentMediaFrameChangedEvent
        /// </summary>
        public class CurrentMediaFrameChangedEventArgs : FenterixParentedValueChangedEventArgs<IMediaWorkspaceModel, IMediaFrameModel>
        {
            /// <summary>
            /// Old or new value can be null when the workspace has no current frame before or after
            /// the change.
            /// </summary>
            public CurrentMediaFrameChangedEventArgs(IMediaWorkspaceModel parent, IMediaFrameModel oldValue, IMediaFrameModel newValue) : base(parent, oldValue, newValue)
            {
            }
        }

        /// <summary>
        /// Occurs when [selected media frames changed].
        /// </summary>
        public class SelectedMediaFramesChangedEvent : FenterixEvent<FenterixValueEventArgs<IMediaWorkspaceModel>>
        {
        }

        /// <summary>
        /// Occurs when [media frame projection changed].
        /// </summary>
        public class MediaFrameProjectionChangedEvent : FenterixEvent<CurrentMediaFrameChangedEventArgs>
        {
        }

        /// <summary>
        /// Occurs when [current media session changed].
        /// </summary>
        public class CurrentMediaSessionChangedEvent : FenterixEvent<CurrentMediaSessionChangedEventArgs>
        {
        }

        /// <summary>
        /// Eventargs for CurrentMediaSessionChangedEvent; the patient is the one the sessions belong to.
        /// </summary>
        public class CurrentMediaSessionChangedEventArgs : FenterixValueChangedEventArgs<IMediaSessionModel>
        {
            public CurrentMediaSessionChangedEventArgs(IMediaSessionModel oldSession, IMediaSessionModel newSession, Guid? patientGuid)
                : base(oldSession, newSession)
            {
                PatientGuid = patientGuid;
            }

            public Guid? PatientGuid { get; private set; }
        }

    }
}
