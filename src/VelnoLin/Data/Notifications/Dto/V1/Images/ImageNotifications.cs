using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Images
{
    public class PatientImageChangedNotification
    {
        public PatientImageChangedNotification(Guid patientGuid)
        {
            PatientGuid = patientGuid;
        }

        public Guid PatientGuid { get; }
    }

    public class PreviewImageChangedNotification
    {
        public PreviewImageChangedNotification(Guid? patientGuid, Guid mediaGuid, string previewFilePath)
        {
            PatientGuid = patientGuid;
            MediaGuid = mediaGuid;
            PreviewFilePath = previewFilePath;
        }

        public Guid? PatientGuid { get; }

        public Guid MediaGuid { get; }

        public string PreviewFilePath { get; }
    }
}
