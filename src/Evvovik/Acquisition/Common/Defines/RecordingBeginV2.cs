namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// The recording begin V2
    /// </summary>
    [XmlRoot("IMAGEDESCRIPTION")]
    public class RecordingBeginV2
    {
        /// <summary>
        /// Gets or sets the version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Defines the device information
        /// </summary>
        public class DeviceType
        {
            /// <summary>
            /// Gets or sets the device serial number
            /// </summary>
            public string DeviceSerialNo { get; set; }

            /// <summary>
            /// Gets or sets the sensor serial number
            /// </summary>
            public string SensorSerialNo { get; set; }

            /// <summary>
            /// Gets or sets the sensor type
            /// </summary>
            [XmlElement("SensorType")]
            public long SensorTypeLong { get; set; }

            /// <summary>
            /// Gets the sensor type
            /// </summary>
            [XmlIgnore]
            public P2K_SENSOR_TYPE SensorType
            {
                // The raw long is what gets read from XML. The cast does no range check, so an
                // unknown number gives an enum value with no name.
                get { return (P2K_SENSOR_TYPE)this.SensorTypeLong; }
            }

            /// <summary>
            /// Gets or sets the tube serial number
            /// </summary>
            public string TubeSerialNo { get; set; }

            /// <summary>
            /// Gets or sets the tube type
            /// </summary>
            public long TubeType { get; set; }

            /// <summary>
            /// Gets or sets the sensor HW Version
            /// </summary>
            public long HWVersionSensor { get; set; }

            /// <summary>
            /// Gets or sets the Sensor HW Revision
            /// </summary>
            public long HWRevisionSensor { get; set; }

            /// <summary>
            /// Gets or sets the sensor version
            /// </summary>
            public long SWVersionSensor { get; set; }

            /// <summary>
            /// Gets or sets the sensor revision
            /// </summary>
            public long SWRevisionSensor { get; set; }

            /// <summary>
            /// Gets or sets the sensor sub revision
            /// </summary>
            public long SWSubRevisionSensor { get; set; }

            /// <summary>
            /// Gets or sets the sensor firmware version
            /// </summary>
            public long FWVersionSensor { get; set; }

            /// <summary>
            /// Gets or sets the sensor firmware revision
            /// </summary>
            public long FWRevisionSensor { get; set; }

            /// <summary>
            /// Gets or sets the software version
            /// </summary>
            public long SWVersionDevice { get; set; }

            /// <summary>
            /// Gets or sets the software revision
            /// </summary>
            public long SWRevisionDevice { get; set; }

            /// <summary>
            /// Gets or sets the Ceph Arm
            /// </summary>
            public long CephArm { get; set; }

            /// <summary>
            /// Gets or sets the scintillator type
            /// </summary>
            [XmlElement("ScintillatorType")]
            public long ScintillatorTypeLong { get; set; }

            /// <summary>
            /// Gets the scintillator type
            /// </summary>
            [XmlIgnore]
            public P2K_SCINTILLATOR_TYP ScintillatorType
            {
                // Same pattern as SensorType: the XML value is kept as a long and cast on every
                // read.
                get { return (P2K_SCINTILLATOR_TYP)this.ScintillatorTypeLong; }
            }

            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public DeviceType()
            {
                // Strings start empty rather than null, so elements missing from the XML read back
                // as empty.
                this.DeviceSerialNo = string.Empty;
                this.SensorSerialNo = string.Empty;
                this.SensorTypeLong = 0;
                this.TubeSerialNo = string.Empty;
                this.TubeType = 0;
                this.HWVersionSensor = 0;
                this.HWRevisionSensor = 0;
                this.SWVersionSensor = 0;
                this.SWRevisionSensor = 0;
                this.FWVersionSensor = 0;
                this.FWRevisionSensor = 0;
                this.SWVersionDevice = 0;
                this.SWRevisionDevice = 0;
                this.CephArm = 0;
                this.ScintillatorTypeLong = 0;
            }
        }

        /// <summary>
        /// Defines the image information
        /// </summary>
        public class ImageType
        {
            /// <summary>
            /// Gets or sets the image creation date
            /// </summary>
            public string TakeDate { get; set; }

            /// <summary>
            /// Gets or sets the image creation time
            /// </summary>
            public string TakeTime { get; set; }

            /// <summary>
            /// Gets or sets the program number
            /// </summary>
            [XmlElement("ProgramNr")]
            public long ProgramNrLong { get; set; }

            /// <summary>
            /// Gets the program number
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE ProgramNr
            {
                // The XML element "ProgramNr" maps to the long property. This typed view is
                // ignored by the serializer and cannot be set.
                get { return (P2K_EO_FCTID_TYPE)this.ProgramNrLong; }
            }

            /// <summary>
            /// Gets or sets the no of images in combined image
            /// </summary>
            public long NrOfPartialImages { get; set; }

            /// <summary>
            /// Gets or sets the no of dark current rows
            /// </summary>
            public long DarkCurrentRows { get; set; }

            /// <summary>
            /// Gets or sets the no of trailer rows
            /// </summary>
            public long TrailingRows { get; set; }

            /// <summary>
            /// Gets or sets the kV
            /// </summary>
            public long KV { get; set; }

            /// <summary>
            /// Gets or sets the MA
            /// </summary>
            public long MA { get; set; }

            /// <summary>
            /// Gets or sets the kV increase
            /// </summary>
            [XmlElement("KvIncrease")]
            public long KvIncreaseLong { get; set; }

            /// <summary>
            /// Gets the kV increase
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE KvIncrease
            {
                // Several image fields share the P2K_EO_FCTID_TYPE enum. Each one is a plain cast
                // of its own long backing value.
                get { return (P2K_EO_FCTID_TYPE)this.KvIncreaseLong; }
            }

            /// <summary>
            /// Gets or sets the pulse width
            /// </summary>
            public long Pulsewidth { get; set; }

            /// <summary>
            /// Gets or sets the resolution mode
            /// </summary>
            [XmlElement("ResolutionMode")]
            public long ResolutionModeLong { get; set; }

            /// <summary>
            /// Gets the resolution mode
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE ResolutionMode
            {
                get { return (P2K_EO_FCTID_TYPE)this.ResolutionModeLong; }
            }

            /// <summary>
            /// Gets or sets the sequence ID
            /// </summary>
            public long SequenceID { get; set; }

            /// <summary>
            /// Gets or sets the technology
            /// </summary>
            [XmlElement("Technology")]
            public long TechnologyLong { get; set; }

            /// <summary>
            /// Gets the technology
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE Technology
            {
                get { return (P2K_EO_FCTID_TYPE)this.TechnologyLong; }
            }

            /// <summary>
            /// Gets or sets the scan speed
            /// </summary>
            [XmlElement("ScanSpeed")]
            public long ScanSpeedLong { get; set; }

            /// <summary>
            /// Gets the scan speed
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE ScanSpeed
            {
                get { return (P2K_EO_FCTID_TYPE)this.ScanSpeedLong; }
            }

            /// <summary>
            /// Gets or sets the pixel binning
            /// </summary>
            [XmlElement("PixelBinning")]
            public long PixelBinningLong { get; set; }

            /// <summary>
            /// Gets the pixel binning
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE PixelBinning
            {
                get { return (P2K_EO_FCTID_TYPE)this.PixelBinningLong; }
            }

            /// <summary>
            /// Gets or sets the face scan
            /// </summary>
            [XmlElement("FaceScan")]
            public long FaceScanLong { get; set; }

            /// <summary>
            /// Gets the face scan
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE FaceScan
            {
                get { return (P2K_EO_FCTID_TYPE)this.FaceScanLong; }
            }

            /// <summary>
            /// Gets or sets the demo mode
            /// </summary>
            [XmlElement("DemoMode")]
            public long DemoModeLong { get; set; }

            /// <summary>
            /// Gets the demo mode
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE DemoMode
            {
                get { return (P2K_EO_FCTID_TYPE)this.DemoModeLong; }
            }

            /// <summary>
            /// Gets or sets the Tm angle
            /// </summary>
            [XmlElement("TmAngle")]
            public long TmAngleLong { get; set; }

            /// <summary>
            /// Gets the angle
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE TmAngle
            {
                get { return (P2K_EO_FCTID_TYPE)this.TmAngleLong; }
            }

            /// <summary>
            /// Gets or sets the recording kind
            /// </summary>
            [XmlElement("RecordingKind")]
            public long RecordingKindLong { get; set; }

            /// <summary>
            /// Gets the recording kind
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE RecordingKind
            {
                get { return (P2K_EO_FCTID_TYPE)this.RecordingKindLong; }
            }

            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public ImageType()
            {
                this.TakeDate = string.Empty;
                this.TakeTime = string.Empty;
                // Enum-backed fields start at uint.MaxValue (4294967295) instead of 0. A long
                // holds this without overflow, and it stays distinct from a zero read from XML.
                this.ProgramNrLong = uint.MaxValue;
                // Counts and exposure values start at 0 when the element is absent.
                this.NrOfPartialImages = 0;
                this.DarkCurrentRows = 0;
                this.TrailingRows = 0;
                this.KV = 0;
                this.MA = 0;
                this.KvIncreaseLong = uint.MaxValue;
                this.Pulsewidth = 0;
                this.ResolutionModeLong = uint.MaxValue;
                this.SequenceID = 0;
                this.TechnologyLong = uint.MaxValue;
                this.ScanSpeedLong = uint.MaxValue;
                this.PixelBinningLong = uint.MaxValue;
                this.FaceScanLong = uint.MaxValue;
                this.DemoModeLong = uint.MaxValue;
                this.TmAngleLong = uint.MaxValue;
                this.RecordingKindLong = uint.MaxValue;
            }
        }

        /// <summary>
        /// Defines the position information
        /// </summary>
        public class PositionType
        {
            /// <summary>
            /// Gets or sets the frame header position
            /// </summary>
            public long FrhdPosition { get; set; }

            /// <summary>
            /// Gets or sets the Tmpl position
            /// </summary>
            public long TmplPosition { get; set; }

            /// <summary>
            /// Gets or sets the tripod position
            /// </summary>
            public long TripodPosition { get; set; }

            /// <summary>
            /// Gets or sets the Pan roi shift
            /// </summary>
            public long PanRoiShiftOffset { get; set; }

            /// <summary>
            /// Gets or sets the jaw shape
            /// </summary>
            [XmlElement("JawShape")]
            public long JawShapeLong { get; set; }

            /// <summary>
            /// Gets the jaw shape
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE JawShape
            {
                // Position enum views follow the same rule: cast from the long on read, with no
                // validation.
                get { return (P2K_EO_FCTID_TYPE)this.JawShapeLong; }
            }

            /// <summary>
            /// Gets or sets the jaw size
            /// </summary>
            [XmlElement("JawSize")]
            public long JawSizeLong { get; set; }

            /// <summary>
            /// Gets the jaw size
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE JawSize
            {
                get { return (P2K_EO_FCTID_TYPE)this.JawSizeLong; }
            }

            /// <summary>
            /// Gets or sets the jaw region
            /// </summary>
            [XmlElement("JawRegion")]
            public long JawRegionLong { get; set; }

            /// <summary>
            /// Gets the jaw region
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE JawRegion
            {
                get { return (P2K_EO_FCTID_TYPE)this.JawRegionLong; }
            }

            /// <summary>
            /// Gets or sets the anomaly
            /// </summary>
            [XmlElement("Anomaly")]
            public long AnomalyLong { get; set; }

            /// <summary>
            /// Gets the anomaly
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE Anomaly
            {
                get { return (P2K_EO_FCTID_TYPE)this.AnomalyLong; }
            }

            /// <summary>
            /// Gets or sets the rotation center
            /// </summary>
            [XmlElement("RotationCenter")]
            public long RotationCenterLong { get; set; }

            /// <summary>
            /// Gets the rotation center
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE RotationCenter
            {
                get { return (P2K_EO_FCTID_TYPE)this.RotationCenterLong; }
            }

            /// <summary>
            /// Gets or sets Volume Area
            /// </summary>
            [XmlElement("VolumeArea")]
            public long VolumeAreaLong { get; set; }

            /// <summary>
            /// Gets the Volume Area
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE VolumeArea
            {
                get { return (P2K_EO_FCTID_TYPE)this.VolumeAreaLong; }
            }

            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public PositionType()
            {
                this.FrhdPosition = 0;
                this.TmplPosition = 0;
                this.TripodPosition = 0;
                this.PanRoiShiftOffset = 0;
                // Enum-backed position fields default to uint.MaxValue, like those in ImageType.
                // Plain numeric offsets default to 0.
                this.JawShapeLong = uint.MaxValue;
                this.JawSizeLong = uint.MaxValue;
                this.JawRegionLong = uint.MaxValue;
                this.AnomalyLong = uint.MaxValue;
                this.RotationCenterLong = uint.MaxValue;
                this.VolumeAreaLong = uint.MaxValue;
            }
        }

        /// <summary>
        /// Defines the diaphragm information
        /// </summary>
        public class DiaphragmType
        {
            /// <summary>
            /// Gets or sets the filter
            /// </summary>
            [XmlElement("FilterType")]
            public long FilterTypeLong { get; set; }

            /// <summary>
            /// Gets the filter
            /// </summary>
            [XmlIgnore]
            public P2K_EO_FCTID_TYPE FilterType
            {
                get { return (P2K_EO_FCTID_TYPE)this.FilterTypeLong; }
            }

            /// <summary>
            /// Gets or sets the coll left position
            /// </summary>
            public long CollLeftPos { get; set; }

            /// <summary>
            /// GGets or sets the coll right position
            /// </summary>
            public long CollRightPos { get; set; }

            /// <summary>
            /// Gets or sets the coll upper position
            /// </summary>
            public long CollUpperPos { get; set; }

            /// <summary>
            /// Gets or sets the coll lower position
            /// </summary>
            public long CollLowerPos { get; set; }

            /// <summary>
            /// Gets or sets the filter position
            /// </summary>
            public long FilterPos { get; set; }

            /// <summary>
            /// Gets or sets the turn unit position
            /// </summary>
            public long TurnUnitPos { get; set; }

            /// <summary>
            /// Gets or sets the collimator shift offset
            /// </summary>
            public long CollShiftOffsHor { get; set; }

            /// <summary>
            /// Gets or sets the collimator shift offset
            /// </summary>
            public long CollShiftOffsVer { get; set; }

            /// <summary>
            /// Gets or sets the collimator open offset
            /// </summary>
            public long CollOpenOffsHor { get; set; }

            /// <summary>
            /// Gets or sets the collimator open offset
            /// </summary>
            public long CollOpenOffsVer { get; set; }

            /// <summary>
            /// Gets or sets the filter section wheel offset
            /// </summary>
            public long CollOffsetFilter { get; set; }

            /// <summary>
            /// Gets or sets the turn unit wheel offset
            /// </summary>
            public long CollOffsetTurnUnit { get; set; }

            /// <summary>
            /// Gets or sets the diaphragm center console offset
            /// </summary>
            public long OffsetCephSensor { get; set; }

            /// <summary>
            /// Gets or sets diaphragm offset to secondary diaphragm from ceph sensor
            /// </summary>
            public long OffsetCephSecDiaphragm { get; set; }

            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public DiaphragmType()
            {
                // FilterTypeLong is the only enum-backed diaphragm field, so it is the only one
                // not defaulting to 0.
                this.FilterTypeLong = uint.MaxValue;
                this.CollLeftPos = 0;
                this.CollRightPos = 0;
                this.CollUpperPos = 0;
                this.CollLowerPos = 0;
                this.FilterPos = 0;
                this.TurnUnitPos = 0;
                this.CollShiftOffsHor = 0;
                this.CollShiftOffsVer = 0;
                this.CollOpenOffsHor = 0;
                this.CollOpenOffsVer = 0;
                this.CollOffsetFilter = 0;
                this.CollOffsetTurnUnit = 0;
                this.OffsetCephSensor = 0;
                this.OffsetCephSecDiaphragm = 0;
            }
        }

        /// <summary>
        /// Defines the adjustment information
        /// </summary>
        public class AdjustmentType
        {
            /// <summary>
            /// Gets or sets an enum containing the kind of adjustment
            /// </summary>
            [XmlElement("AdjustParamKind")]
            public DEVICE_ADJUSTMENT AdjustParamKind { get; set; }

            /// <summary>
            /// default ctor to define all default values
            /// </summary>
            public AdjustmentType()
            {
                // Starts at the INVALID member, so an absent ADJUSTMENT element reads back as
                // invalid.
                this.AdjustParamKind = DEVICE_ADJUSTMENT.P2K_EO_ADJCALIB_INVALID;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordingBeginV2"/> class; all default ctor: to define all members
        /// </summary>
        public RecordingBeginV2()
        {
            // All sections are created up front. Code reading a partially filled XML never meets a
            // null section unless the XML sets one to null.
            this.Device = new DeviceType();
            this.Image = new ImageType();
            this.Position = new PositionType();
            this.Diaphragm = new DiaphragmType();
            this.Adjustment = new AdjustmentType();
        }

        /// <summary>
        /// Gets or sets the device
        /// </summary>
        [XmlElement("DEVICE")]
        public DeviceType Device { get; set; }

        /// <summary>
        /// Gets or sets the image
        /// </summary>
        [XmlElement("IMAGE")]
        public ImageType Image { get; set; }

        /// <summary>
        /// Gets or sets the position
        /// </summary>
        [XmlElement("POSITION")]
        public PositionType Position { get; set; }

        /// <summary>
        /// Gets or sets the diaphragm
        /// </summary>
        [XmlElement("DIAPHRAGM")]
        public DiaphragmType Diaphragm { get; set; }

        /// <summary>
        /// Gets or sets the adjustment
        /// </summary>
        [XmlElement("ADJUSTMENT")]
        public AdjustmentType Adjustment { get; set; }
    }
}
