using System;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Notifications.Dto.V1.Finding
{
    public class FindingNotification
    {
        public FindingNotification(FindingDto dto, Guid? patientGuid)
        {
            Dto = dto;
            PatientGuid = patientGuid;
        }

        public FindingDto Dto { get; }

        public Guid? PatientGuid { get; }
    }

    /// <summary>
    /// The anatomic regions of a medium changed; AnatomicRegions lists them as FDI tooth numbers,
    /// comma separated.
    /// </summary>
    public class AnatomicRegionsChangedNotification
    {
        public AnatomicRegionsChangedNotification(Guid mediaGuid, string anatomicRegions)
        {
            MediaGuid = mediaGuid;
            AnatomicRegions = anatomicRegions;
        }

        public Guid MediaGuid { get; }

        public string AnatomicRegions { get; }
    }
}
