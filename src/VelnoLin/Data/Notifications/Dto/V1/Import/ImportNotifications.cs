using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Notifications.Dto.V1.Import
{
    /// <summary>
    /// Media were imported for a patient at the request of a station (RequestingStation, its
    /// machine name) by the client ClientGuid.
    /// </summary>
    public class MediaImportedNotification
    {
        public Guid ClientGuid { get; set; }

        public string RequestingStation { get; set; }

        public Guid PatientGuid { get; set; }

        public IList<Guid> MediaInfos { get; set; }

        public bool WasBackgroundImport { get; set; }
    }

    public class AcquisitionCompletedNotification
    {
        public Guid ClientGuid { get; set; }

        public string RequestingStation { get; set; }

        public Guid PatientGuid { get; set; }

        public IList<Guid> MediaInfos { get; set; }

        public bool WasBackgroundImport { get; set; }
    }

    /// <summary>
    /// Exposures were made; BillingRelevantMediaInfos are those of MediaInfos to be billed.
    /// </summary>
    public class ExposureCreatedNotification
    {
        public Guid ClientGuid { get; set; }

        public string RequestingStation { get; set; }

        public Guid PatientGuid { get; set; }

        public IList<Guid> MediaInfos { get; set; }

        public IList<Guid> BillingRelevantMediaInfos { get; set; }
    }

    /// <summary>
    /// Files to import wait in FolderPath.
    /// </summary>
    public class TempImportFilesAvailableNotification
    {
        public string FolderPath { get; set; }
    }
}
