using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;

namespace VelnoLin.Data.Notifications.Dto.V1.Media
{
    /// <summary>
    /// How media were deleted, or that they were restored.
    /// </summary>
    public enum MediaDeleteAction
    {
        SoftDelete,
        ReversibleDelete,
        IrreversibleDelete,
        Restore
    }

    public class MediaDeleteNotification
    {
        public MediaDeleteNotification(IEnumerable<Guid> mediaList, Guid patientGuid, MediaDeleteAction action)
        {
            MediaList = mediaList.ToList();
            PatientGuid = patientGuid;
            Action = action;
        }

        public IList<Guid> MediaList { get; }

        public Guid PatientGuid { get; }

        public MediaDeleteAction Action { get; }
    }

    public class MediaHideNotification
    {
        public MediaHideNotification(IEnumerable<Guid> mediaList, Guid patientGuid)
        {
            MediaList = mediaList.ToList();
            PatientGuid = patientGuid;
        }

        public IList<Guid> MediaList { get; }

        public Guid PatientGuid { get; }
    }

    public class MediaMovedNotification
    {
        public MediaMovedNotification(Guid previousPatient, Guid newPatient, IEnumerable<Guid> mediaBaseGuids)
        {
            PreviousPatient = previousPatient;
            NewPatient = newPatient;
            MediaBaseGuids = mediaBaseGuids.ToList();
        }

        public Guid PreviousPatient { get; }

        public Guid NewPatient { get; }

        public IList<Guid> MediaBaseGuids { get; }
    }

    public class MediaInsourcedNotification
    {
        public MediaInsourcedNotification(Guid rootMedia, Guid patientGuid)
        {
            RootMedia = rootMedia;
            PatientGuid = patientGuid;
        }

        public Guid RootMedia { get; }

        public Guid PatientGuid { get; }
    }

    /// <summary>
    /// The information of a medium changed from OldInfoDto to NewInfoDto.
    /// </summary>
    public class MediaChangedNotification
    {
        public MediaChangedNotification(Guid mediaGuid, Guid? patientGuid, MediaInfoDto oldInfoDto, MediaInfoDto newInfoDto)
        {
            MediaGuid = mediaGuid;
            PatientGuid = patientGuid;
            OldInfoDto = oldInfoDto;
            NewInfoDto = newInfoDto;
        }

        public Guid MediaGuid { get; }

        public Guid? PatientGuid { get; }

        public MediaInfoDto OldInfoDto { get; }

        public MediaInfoDto NewInfoDto { get; }
    }

    public class MediaInfoChangedNotification
    {
        public MediaInfoChangedNotification(Guid mediaGuid, MediaInfoChangeType typeOfChange)
        {
            MediaGuid = mediaGuid;
            TypeOfChange = typeOfChange;
        }

        public Guid MediaGuid { get; }

        public MediaInfoChangeType TypeOfChange { get; }
    }

    public class MediaBaseDescriptorChangedNotification
    {
        public MediaBaseDescriptorChangedNotification(MediaBaseDescriptorDto mediaBaseDescriptorDto)
        {
            MediaBaseDescriptorDto = mediaBaseDescriptorDto;
        }

        public MediaBaseDescriptorDto MediaBaseDescriptorDto { get; }
    }

    /// <summary>
    /// The session gateway's notification is the one that the session listeners of the clients register for.
    /// </summary>
    public class MediaSessionsPersistenceChangedNotification : VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.MediaSessionsPersistenceChangedNotification
    {
        public MediaSessionsPersistenceChangedNotification(Guid patientGuid, Guid sessionGuid, string sendingStationName, bool affectsAvailableFunctionality)
            : base(sendingStationName, patientGuid, sessionGuid, affectsAvailableFunctionality)
        {
            SendingStationName = sendingStationName;
        }

        public string SendingStationName { get; }
    }

    public class MediaSessionTitleChangedNotification
    {
        public MediaSessionTitleChangedNotification(string sendingStationName, Guid patientGuid, Guid sessionGuid, string newSessionTitle)
        {
            SendingStationName = sendingStationName;
            PatientGuid = patientGuid;
            SessionGuid = sessionGuid;
            NewSessionTitle = newSessionTitle;
        }

        public string SendingStationName { get; }

        public Guid PatientGuid { get; }

        public Guid SessionGuid { get; }

        public string NewSessionTitle { get; }
    }

    /// <summary>
    /// The dose area product of an exposure changed, with the exposure's data.
    /// </summary>
    public class DoseAreaProductChangedNotification
    {
        public Guid MediaGuid { get; set; }

        public int MediaId { get; set; }

        public int RootMediaId { get; set; }

        public int PatientId { get; set; }

        public DateTime MediumCreationTimeStamp { get; set; }

        public double ExposureTime { get; set; }

        public double XRayTubeCurrent { get; set; }

        public double XRayTubeVoltage { get; set; }

        public string ClassicTakeType { get; set; }

        public double EffectiveDap { get; set; }

        public string EffectiveRegion { get; set; }

        public string EffectiveTakeType { get; set; }

        public string DentistFullName { get; set; }

        public string XgReasonString { get; set; }
    }
}
