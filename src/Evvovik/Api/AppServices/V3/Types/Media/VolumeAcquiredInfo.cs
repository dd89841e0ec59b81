using System;
using Evvovik.Api.AppServices.V3.Types.Patient;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Reply after a volume was stored, with its summary and patient.
    /// </summary>
    public class VolumeAcquiredInfo
    {
        public Guid ScanGuid { get; set; }

        public MediaInfo VolumeSummary { get; set; }

        public PatientInfo PatientInfo { get; set; }
    }
}
