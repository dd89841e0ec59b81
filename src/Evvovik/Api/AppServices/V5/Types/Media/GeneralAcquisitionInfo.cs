/*
 * Records device and exposure details of one acquisition: time, hardware and vendor, software and
 * firmware versions, dose, exposure time, tube current and voltage, positioning settings and
 * serial numbers. Each value-type field is nullable, so null marks a missing value distinct from
 * zero, and strings stay null when unset. The acquisition and attach Assert methods require this
 * object to be present, but none of its fields.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class GeneralAcquisitionInfo
    {
        public DateTime? AcquisitionDateTime { get; set; }

        public string Hardware { get; set; }

        public string DeviceDriverSoftwareVersion { get; set; }

        public string DeviceFirmwareVersion { get; set; }

        public string ImageProcessingSoftwareVersion { get; set; }

        public string Vendor { get; set; }

        public double? ImageAreaDoseProduct { get; set; }

        public int? ExposureTime { get; set; }

        public int? XRayTubeCurrent { get; set; }

        public double? XRayTubeVoltage { get; set; }

        public int? TripodPosition { get; set; }

        public TempleWidthEnum? TempleWidth { get; set; }

        public int? ForheadBrace { get; set; }

        public JawFormEnum? JawForm { get; set; }

        public int? SequenceId { get; set; }

        public string CameraSerial { get; set; }

        public bool? AcquisitionWasInterrupted { get; set; }

        public string DeviceSerial { get; set; }

        public string TubeSerial { get; set; }

        public string DiaphragmSerial { get; set; }
    }
}
