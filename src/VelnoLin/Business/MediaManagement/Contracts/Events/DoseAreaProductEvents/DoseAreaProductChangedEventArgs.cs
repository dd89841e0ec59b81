using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.DoseAreaProductEvents
{
    /// <summary>
    /// Eventargs for DoseAreaProductChangedEvent: the dose and exposure values of one medium, as another station
    /// recorded them.
    /// </summary>
    public class DoseAreaProductChangedEventArgs : EventArgs
    {
        public DoseAreaProductChangedEventArgs(Guid mediaGuid, int mediaId, int rootMediaId, int patientId,
            DateTime mediumCreationTimeStamp, double exposureTime, double xRayTubeCurrent, double xRayTubeVoltage,
            string classicTakeType, double effectiveDap, string effectiveRegion, string effectiveTakeType,
            string dentistFullName, string xgReasonString)
        {
            MediaGuid = mediaGuid;
            MediaId = mediaId;
            RootMediaId = rootMediaId;
            PatientId = patientId;
            MediumCreationTimeStamp = mediumCreationTimeStamp;
            ExposureTime = exposureTime;
            XRayTubeCurrent = xRayTubeCurrent;
            XRayTubeVoltage = xRayTubeVoltage;
            ClassicTakeType = classicTakeType;
            EffectiveDap = effectiveDap;
            EffectiveRegion = effectiveRegion;
            EffectiveTakeType = effectiveTakeType;
            DentistFullName = dentistFullName;
            XgReasonString = xgReasonString;
        }

        public Guid MediaGuid { get; }
        public int MediaId { get; }
        public int RootMediaId { get; }
        public int PatientId { get; }
        public DateTime MediumCreationTimeStamp { get; }
        public double ExposureTime { get; }
        public double XRayTubeCurrent { get; }
        public double XRayTubeVoltage { get; }
        public string ClassicTakeType { get; }
        public double EffectiveDap { get; }
        public string EffectiveRegion { get; }
        public string EffectiveTakeType { get; }
        public string DentistFullName { get; }
        public string XgReasonString { get; }
    }
}
