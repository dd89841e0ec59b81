using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Media were hidden or shown again; raised by the media manager on this station and, through
    /// the media event bridge, on the others.
    /// </summary>
    public class MediaHideEvent : SelectiveEvent<MediaHideEventArgument>
    {
    }

    /// <summary>
    /// Media were deleted or restored.
    /// </summary>
    public class MediaDeletedEvent : SelectiveEvent<MediaDeletedArgument>
    {
    }

    /// <summary>
    /// Media were moved from one patient to another.
    /// </summary>
    public class MediaMovedEvent : FenterixEvent<MediaMovedArgument>
    {
    }

    /// <summary>
    /// The info (name and the like) of a medium changed.
    /// </summary>
    public class MediaChangedEvent : SelectiveEvent<MediaChangedEventArgument>
    {
    }

    /// <summary>
    /// Media were added to a patient.
    /// </summary>
    public class MediaAddedEvent : SelectiveEvent<MediaAddedEventArgument>
    {
    }

    /// <summary>
    /// A medium was insourced for a patient.
    /// </summary>
    public class MediaInsourcedEvent : SelectiveEvent<MediaInsourcedEventArgument>
    {
    }

    /// <summary>
    /// The media of one patient that an event is about. Raised on this station itself, the origin
    /// is unknown (null) and the trigger Manual.
    /// </summary>
    public class MediaEventArgument : EventArgs, ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        public MediaEventArgument(IEnumerable<Guid> mediaGuids, Guid patientGuid, bool? wasSentFromAnotherClient, SelectiveEventTrigger eventTrigger)
        {
            MediaGuids = mediaGuids?.ToList() ?? new List<Guid>();
            PatientGuid = patientGuid;
            WasSentFromAnotherClient = wasSentFromAnotherClient;
            _eventTrigger = eventTrigger;
        }

        public IList<Guid> MediaGuids { get; }

        public Guid PatientGuid { get; }

        /// <summary>
        /// True for an event of another station, false for one this station sent itself, null when
        /// the origin is unknown.
        /// </summary>
        public bool? WasSentFromAnotherClient { get; }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;

        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }
    }

    public class MediaHideEventArgument : MediaEventArgument
    {
        public MediaHideEventArgument(IEnumerable<Guid> mediaGuids, Guid patientGuid)
            : this(mediaGuids, patientGuid, null, SelectiveEventTrigger.Manual)
        {
        }

        public MediaHideEventArgument(IEnumerable<Guid> mediaGuids, Guid patientGuid, bool? wasSentFromAnotherClient, SelectiveEventTrigger eventTrigger)
            : base(mediaGuids, patientGuid, wasSentFromAnotherClient, eventTrigger)
        {
        }
    }

    public class MediaDeletedArgument : MediaEventArgument
    {
        public MediaDeletedArgument(IEnumerable<Guid> mediaGuids, Guid patientGuid, MediaDeletionType deletionType)
            : this(mediaGuids, patientGuid, deletionType, null, SelectiveEventTrigger.Manual)
        {
        }

        public MediaDeletedArgument(IEnumerable<Guid> mediaGuids, Guid patientGuid, MediaDeletionType deletionType, bool? wasSentFromAnotherClient, SelectiveEventTrigger eventTrigger)
            : base(mediaGuids, patientGuid, wasSentFromAnotherClient, eventTrigger)
        {
            DeletionType = deletionType;
        }

        public MediaDeletionType DeletionType { get; }
    }

    public class MediaAddedEventArgument : MediaEventArgument
    {
        public MediaAddedEventArgument(IEnumerable<Guid> mediaGuids, Guid? patientGuid, bool? wasSentFromAnotherClient, SelectiveEventTrigger eventTrigger)
            : base(mediaGuids, patientGuid.GetValueOrDefault(), wasSentFromAnotherClient, eventTrigger)
        {
        }
    }

    /// <summary>
    /// Carries the root medium that was insourced as the only media guid.
    /// </summary>
    public class MediaInsourcedEventArgument : MediaEventArgument
    {
        public MediaInsourcedEventArgument(Guid rootMediaGuid, Guid patientGuid, bool? wasSentFromAnotherClient, SelectiveEventTrigger eventTrigger)
            : base(new[] { rootMediaGuid }, patientGuid, wasSentFromAnotherClient, eventTrigger)
        {
            RootMediaGuid = rootMediaGuid;
        }

        public Guid RootMediaGuid { get; }
    }

    public class MediaMovedArgument : EventArgs
    {
        public MediaMovedArgument(IEnumerable<Guid> mediaGuids, Guid previousPatientGuid, Guid newPatientGuid)
            : this(mediaGuids, previousPatientGuid, newPatientGuid, null)
        {
        }

        public MediaMovedArgument(IEnumerable<Guid> mediaGuids, Guid previousPatientGuid, Guid newPatientGuid, bool? wasSentFromAnotherClient)
        {
            MediaGuids = mediaGuids?.ToList() ?? new List<Guid>();
            PreviousPatientGuid = previousPatientGuid;
            NewPatientGuid = newPatientGuid;
            WasSentFromAnotherClient = wasSentFromAnotherClient;
        }

        public IList<Guid> MediaGuids { get; }

        public Guid PreviousPatientGuid { get; }

        public Guid NewPatientGuid { get; }

        public bool? WasSentFromAnotherClient { get; }
    }

    /// <summary>
    /// A medium without a patient is related to none (null), so only handlers of all events get it.
    /// </summary>
    public class MediaChangedEventArgument : EventArgs, ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        public MediaChangedEventArgument(Guid mediumGuid, Guid? patientGuid, bool? wasSentFromAnotherClient, SelectiveEventTrigger eventTrigger, MediaInfoDto newMediaInfo)
        {
            MediumGuid = mediumGuid;
            PatientGuid = patientGuid;
            WasSentFromAnotherClient = wasSentFromAnotherClient;
            _eventTrigger = eventTrigger;
            NewMediaInfo = newMediaInfo;
        }

        public Guid MediumGuid { get; }

        public Guid? PatientGuid { get; }

        public bool? WasSentFromAnotherClient { get; }

        public MediaInfoDto NewMediaInfo { get; }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;

        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid.HasValue ? PatientGuid.Value == patientGuid : (bool?)null;
        }
    }
}
