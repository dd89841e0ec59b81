using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Media were imported for a patient (told by the import event bridge).
    /// </summary>
    public class MediaImportedEvent : SelectiveEvent<MediaImportInfo>
    {
    }

    /// <summary>
    /// An acquisition was completed and its media stored.
    /// </summary>
    public class AcquisitionCompletedEvent : SelectiveEvent<MediaAcquisitionInfo>
    {
    }

    /// <summary>
    /// An exposure was created; carries the media that count for billing.
    /// </summary>
    public class ExposureCreatedEvent : SelectiveEvent<ExposureCreatedInfo>
    {
    }

    /// <summary>
    /// Files for an import were put into a temporary folder.
    /// </summary>
    public class TempImportFilesAvailableEvent : FenterixEvent<TempImportPath>
    {
    }

    /// <summary>
    /// The media of one import and where the notification and the order behind it came from.
    /// </summary>
    public class MediaImportInfo : ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        public MediaImportInfo(bool notificationWasSentFromOtherStation, bool orderWasSentFromOtherStation, IEnumerable<Guid> mediaInfos,
            bool wasBackgroundImport, Guid patientGuid, SelectiveEventTrigger eventTrigger)
        {
            NotificationWasSentFromOtherStation = notificationWasSentFromOtherStation;
            OrderWasSentFromOtherStation = orderWasSentFromOtherStation;
            MediaInfos = mediaInfos?.ToList() ?? new List<Guid>();
            WasBackgroundImport = wasBackgroundImport;
            PatientGuid = patientGuid;
            _eventTrigger = eventTrigger;
        }

        public bool NotificationWasSentFromOtherStation { get; }

        public bool OrderWasSentFromOtherStation { get; }

        public IList<Guid> MediaInfos { get; }

        public bool WasBackgroundImport { get; }

        public Guid PatientGuid { get; }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;

        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }
    }

    public class MediaAcquisitionInfo : MediaImportInfo
    {
        public MediaAcquisitionInfo(bool notificationWasSentFromOtherStation, bool orderWasSentFromOtherStation, IEnumerable<Guid> mediaInfos,
            bool wasBackgroundImport, Guid patientGuid, SelectiveEventTrigger eventTrigger)
            : base(notificationWasSentFromOtherStation, orderWasSentFromOtherStation, mediaInfos, wasBackgroundImport, patientGuid, eventTrigger)
        {
        }
    }

    public class ExposureCreatedInfo : ISelectiveEventPayload
    {
        private readonly SelectiveEventTrigger _eventTrigger;

        public ExposureCreatedInfo(IEnumerable<Guid> billingRelevantMedia, IEnumerable<Guid> mediaInfos, Guid patientGuid, string requestingStation,
            bool notificationWasSentFromOtherStation, SelectiveEventTrigger eventTrigger)
        {
            BillingRelevantMedia = billingRelevantMedia?.ToList() ?? new List<Guid>();
            MediaInfos = mediaInfos?.ToList() ?? new List<Guid>();
            PatientGuid = patientGuid;
            RequestingStation = requestingStation;
            NotificationWasSentFromOtherStation = notificationWasSentFromOtherStation;
            _eventTrigger = eventTrigger;
        }

        public IList<Guid> BillingRelevantMedia { get; }

        public IList<Guid> MediaInfos { get; }

        public Guid PatientGuid { get; }

        public string RequestingStation { get; }

        public bool NotificationWasSentFromOtherStation { get; }

        SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => _eventTrigger;

        public bool? IsPatientRelated(Guid patientGuid)
        {
            return PatientGuid == patientGuid;
        }
    }

    public class TempImportPath
    {
        public TempImportPath(string folderPath)
        {
            FolderPath = folderPath;
        }

        public string FolderPath { get; }
    }
}
