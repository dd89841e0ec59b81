using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The acquisition record of S4.2 as acquisition, import and the app services hand it in, and as it is stored as
    /// typed metadata of a medium ("AcquisitionInfoS41"). Every value that was not recorded stays null.
    /// </summary>
    public class AcquisitionInfoS42
    {
        public DateTime? AcquisitionDateTime { get; set; }

        public bool? AcquisitionWasInterrupted { get; set; }

        public string Hardware { get; set; }

        public string AcquisitionDriver { get; set; }

        public string Vendor { get; set; }

        public string SoftwareVersion { get; set; }

        public string ImageProcessingSoftwareVersion { get; set; }

        public string CameraSerial { get; set; }

        public string DeviceSerial { get; set; }

        public string DiaphragmSerial { get; set; }

        public string TubeSerial { get; set; }

        public string TakeType { get; set; }

        public string Region { get; set; }

        public double? ImageAreaDoseProduct { get; set; }

        public int? ExposureTime { get; set; }

        public int? XRayTubeCurrent { get; set; }

        public double? XRayTubeVoltage { get; set; }

        public int? TripodPosition { get; set; }

        public TempleWidthEnum? TempleWidth { get; set; }

        public int? ForheadBrace { get; set; }

        public JawFormEnum? JawForm { get; set; }

        public int? SequenceID { get; set; }

        /// <summary>
        /// The auto calibration value in seconds.
        /// </summary>
        public double? AutoCal { get; set; }

        public Vector3D? RotationCenter { get; set; }

        public Vector3D? IncisalPoint { get; set; }

        public Vector3D? Origin { get; set; }

        public int? StructureOffset { get; set; }

        public List<MaterialParameter> MaterialParameter { get; set; }

        public OrientationMarkerS41 OrientationMarker { get; set; }

        public ImageProcessingHintsS42 ImageProcessingHints { get; set; }

        public ExposureQualityS42 ExposureQuality { get; set; }
    }
}
