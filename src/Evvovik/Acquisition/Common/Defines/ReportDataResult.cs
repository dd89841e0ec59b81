namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Ctos Data Result containing all the attributes of Cto Report.
    /// Each property is marked as Xml serializable - this is the used for the pre requirement, 
    /// CtoReportDataResult can serialized to be an xml portable
    /// </summary>
    [Serializable]
    [XmlType("ReportDataResult")]
    [XmlInclude(typeof(ReportDataResultAcceptanceTest))]
    [XmlInclude(typeof(ReportDataResultThreeDConstancyTest))]
    [XmlInclude(typeof(ReportDataResultThreeDDin6868ConstancyTest))]
    [XmlInclude(typeof(ReportDataResultTwoDConstancyTest))]
    public abstract class ReportDataResult : DataResult
    {
        /// <summary>
        /// Gets version order result type.
        /// </summary>
        public override string OrderResultType
        {
            // The discriminator string for report results. No subclass shown overrides it.
            get
            {
                return "ReportDataResult";
            }
        }

        /// <summary>
        /// Gets or sets version.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public double Version
        {
            // Each concrete report sets this in its constructor. All those shown set it to 1.0.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets chief physician.
        /// </summary>
        [XmlElement(ElementName = "Operator")]
        public string Operator
        {
            // Null unless set. With null, the XmlSerializer writes no element for it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets name of the XRAY device.
        /// Dialogdevice connects it via serial number to a file which contains all devices (must be updated only if a new Evvovik-internal device gets a new name)
        /// In Acceptance test for single XRay chairs the user would like to name his device itself, that why it is not only set by SDD
        /// <remarks>Usually set by super visor</remarks>
        /// </summary>
        [XmlElement(ElementName = "XrayDeviceName")]
        public string XrayDeviceName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets location of the XRAY device.
        /// Dialogdevice connects it via serial number to a file which contains all devices (must be updated only if a new Evvovik-internal device gets a new name)
        /// In Acceptance test for single XRay chairs the user would like to name his device itself, that why it is not only set by SDD
        /// <remarks>Usually set by super visor</remarks>
        /// </summary>
        [XmlElement(ElementName = "XrayDeviceLocation")]
        public string XrayDeviceLocation
        {
            // Free text. It may be user-entered for acceptance tests, so there is no fixed format.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets data object which gathers serial numbers for connected sensors.
        /// </summary>
        [XmlElement(ElementName = "XRayDeviceTypePan")]
        public Web.Main.Areas.Service.Models.ViewModels.Reports.DeviceType XRayDeviceTypePan
        {
            // The Pan, Ceph, Tsa and ThreeD device types are separate objects that start as null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets data object which gathers serial numbers for connected sensors.
        /// </summary>
        [XmlElement(ElementName = "XRayDeviceTypeCeph")]
        public Web.Main.Areas.Service.Models.ViewModels.Reports.DeviceType XRayDeviceTypeCeph
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets data object which gathers serial numbers for connected sensors.
        /// </summary>
        [XmlElement(ElementName = "XRayDeviceTypeTsa")]
        public Web.Main.Areas.Service.Models.ViewModels.Reports.DeviceType XRayDeviceTypeTsa
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets data object which gathers serial numbers for connected sensors.
        /// </summary>
        [XmlElement(ElementName = "XRayDeviceTypesThreeD")]
        public Web.Main.Areas.Service.Models.ViewModels.Reports.DeviceType XRayDeviceTypeThreeD
        {
            // The property name and the XML element name differ ("XRayDeviceTypesThreeD"). Stored
            // files depend on the element name.
            get;
            set;
        }

        /// <summary>
        /// The Report Id.
        /// </summary>
        [XmlElement(ElementName = "Id")]
        public Guid Id = Guid.NewGuid();

        /// <summary>
        /// The serial numbers.
        /// </summary>
        [XmlElement(ElementName = "Serials")]
        public ReportSerials Serials = new ReportSerials();

        /// <summary>
        /// The name.
        /// </summary>
        public string Name;

        /// <summary>
        /// The date. The date is used to create the short date report.
        /// </summary>
        [XmlElement(ElementName = "Date")]
        public DateTime Date = DateTime.Now;

        /// <summary>
        /// The report type.
        /// </summary>
        public ReportTypes ReportType;
        
        /// <summary>
        /// Gets or sets value indicating whether the system was tested with the 'IQ Solutions 3D Constancy Image Quality Test Body' or with single phantoms.
        /// </summary>
        [XmlElement(ElementName = "ImageReproductionTest")]
        public bool ImageReproductionTest { get; set; }
        
    }
}
