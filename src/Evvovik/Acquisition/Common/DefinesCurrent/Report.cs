/*
 * Defines the XML-serializable data models for quality-check reports. ReportDataResult holds the
 * fields every report shares. Concrete subclasses cover 2D and 3D acceptance and constancy tests,
 * plus DIN 6868 variants of the 3D ones. Each concrete constructor sets Version to 2.0, sets the
 * matching ReportType and creates a Footer. Each also creates a Measurements object whose
 * IsAcceptance flag matches the report kind. The XmlInclude attributes on the two abstract bases
 * make all six concrete types known to XmlSerializer, so a ReportDetailsList of base-typed entries
 * can round-trip. ReportData only carries a report id and is unrelated to that hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Evvovik.Acquisition.Common.Defines;
using Evvovik.Acquisition.Web.Main.Areas.Service.Models.ViewModels.ReportsCurrent;

namespace Evvovik.Acquisition.Common.DefinesCurrent
{
    /// <summary>
    /// Descriptor class for QC results
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// Unique report id
        /// </summary>
        public Guid ReportId { get; set; }
    }




    /// <summary>
    /// List containing an arbitrary amount of results
    /// </summary>
    [Serializable]
    [XmlRoot("ReportDataList")]
    public class ReportDetailsList : List<ReportDataResult>
    {
    }

    /// <summary>
    /// Represents the common information fo reports
    /// </summary>
    [Serializable]
    [XmlType("ReportDataResult")]
    [XmlInclude(typeof(ReportDataResultAcceptanceTest))]
    [XmlInclude(typeof(ReportDataResultThreeDConstancyTest))]
    [XmlInclude(typeof(ReportDataResultTwoDConstancyTest))]
    [XmlInclude(typeof(ReportDataResultThreeDDin6868ConstancyTest))]
    public abstract class ReportDataResult : DataResult
    {
        #region Protected Contructors

        /// <summary>
        /// Protected because the class is abstract; only the concrete report types, which each have
        /// a public parameterless constructor as XmlSerializer requires, can be created.
        /// </summary>
        protected ReportDataResult()
        {
        }

        #endregion Protected Contructors

        #region Public Fields

        /// <summary>
        /// Each new instance gets a fresh Guid from this initializer. XmlSerializer builds the
        /// object first and then overwrites Id, so a stored report keeps its saved Id, and only XML
        /// lacking an Id element ends up with a new one.
        /// </summary>
        [XmlElement(ElementName = "Id")]
        public Guid Id = Guid.NewGuid();

        /// <summary>
        /// Initialized so a freshly built report never has null Serials; deserialization replaces
        /// it when the element is present.
        /// </summary>
        [XmlElement(ElementName = "Serials")]
        public ReportSerials Serials = new ReportSerials();

        /// <summary>
        /// Defaults to local time at construction, so a deserialized report keeps this value only
        /// if its XML has no Date element.
        /// </summary>
        [XmlElement(ElementName = "Date")]
        public DateTime Date = DateTime.Now;

        /// <summary>
        /// Public field without an XmlElement attribute, so it is written under its own member
        /// name; every concrete constructor below assigns it, and it is what tells report kinds
        /// apart.
        /// </summary>
        public ReportTypes ReportType;

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// Returns the same constant for every subclass, so callers cannot tell report kinds apart
        /// through this property and must use ReportType. Being get-only, it is not written to XML.
        /// </summary>
        public override string OrderResultType
        {
            get { return "ReportDataResult"; }
        }

        #endregion Public Properties

        #region Public Properties

        /// <summary>
        /// Stays 0 in the base class; every concrete constructor in this file sets it to 2.0 before
        /// XmlSerializer applies any stored value.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        public Double Version { get; set; }

        /// <summary>
        /// Carries no XmlElement attribute, so its element name follows the property name and
        /// renaming the property changes the XML.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Name of the Operator
        /// </summary>
        [XmlElement(ElementName = "Operator")]
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the Name of the XrayDevice
        /// </summary>
        [XmlElement(ElementName = "XrayDeviceName")]
        public string XrayDeviceName { get; set; }

        /// <summary>
        /// Gets or sets the Location of the XrayDevice
        /// </summary>
        [XmlElement(ElementName = "XrayDeviceLocation")]
        public String XrayDeviceLocation { get; set; }

        /// <summary>
        /// The four device-type properties are independent. Nothing here derives one from another
        /// or from a Device instance.
        /// </summary>
        [XmlElement(ElementName = "XRayDeviceTypePan")]
        public DeviceType XRayDeviceTypePan { get; set; }

        [XmlElement(ElementName = "XRayDeviceTypeCeph")]
        public DeviceType XRayDeviceTypeCeph { get; set; }

        [XmlElement(ElementName = "XRayDeviceTypeTsa")]
        public DeviceType XRayDeviceTypeTsa { get; set; }

        /// <summary>
        /// The element name is plural while the property name is not; stored XML is matched by the
        /// element name, so only the property can be renamed freely.
        /// </summary>
        [XmlElement(ElementName = "XRayDeviceTypesThreeD")]
        public DeviceType XRayDeviceTypeThreeD { get; set; }

        /// <summary>
        /// A plain flag recorded with the report; nothing in this file reads it.
        /// </summary>
        [XmlElement(ElementName = "ImageReproductionTest")]
        public Boolean ImageReproductionTest { get; set; }

        /// <summary>
        /// Every concrete constructor assigns a new ReportFooter, so it is non-null unless a caller
        /// or the XML sets it to null.
        /// </summary>
        [XmlElement(ElementName = "Footer")]
        public ReportFooter Footer { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// Represents a acceptance test report 
    /// </summary>
    [Serializable]
    [XmlType("ReportDataResultAcceptanceTest")]
    [XmlInclude(typeof(ReportDataResultTwoDAcceptanceTest))]
    [XmlInclude(typeof(ReportDataResultThreeDDin6868AcceptanceTest))]
    [XmlInclude(typeof(ReportDataResultThreeDAcceptanceTest))]
    public abstract class ReportDataResultAcceptanceTest : ReportDataResult
    {
        #region Protected Contructors

        /// <summary>
        /// Protected for the same reason as the base constructor; the concrete 2D, 3D and DIN
        /// acceptance classes derive from here.
        /// </summary>
        protected ReportDataResultAcceptanceTest()
        {
        }

        #endregion Protected Contructors

        #region Public Properties

        /// <summary>
        /// The TestResult properties below hold one outcome per acceptance checklist item and have
        /// no defaults set in this class.
        /// </summary>
        [XmlElement(ElementName = "KvMaSParameterDetectable")]
        public TestResult KvMaSParameterDetectable { get; set; }

        /// <summary>
        /// The XML element name contains an underscore that the C# name drops, so stored data
        /// depends on the attribute string, not the property.
        /// </summary>
        [XmlElement(ElementName = "FocalSpotNominalValueIs0_5")]
        public TestResult FocalSpotNominalValueIs05 { get; set; }

        [XmlElement(ElementName = "TotalFiltration")]
        public Double TotalFiltration { get; set; }
                
        [XmlElement(ElementName = "LighLocalizerOk")]
        public TestResult LighLocalizerOk { get; set; }

        [XmlElement(ElementName = "DeviceInstalledOk")]
        public TestResult DeviceInstalledOk { get; set; }

        [XmlElement(ElementName = "AdjustmentToolsPresent")]
        public TestResult AdjustmentToolsPresent { get; set; }

        [XmlElement(ElementName = "DiaphragmAdjustmentOk")]
        public TestResult DiaphragmAdjustmentOk { get; set; }

        [XmlElement(ElementName = "NoPhantomLight")]
        public TestResult NoPhantomLight { get; set; }
        
        [XmlElement(ElementName = "DoseDisplayReadable")]
        public TestResult DoseDisplayReadable { get; set; }

        /// <summary>
        /// The same element name is declared again on ReportDataResultThreeDDin6868ConstancyTest, a
        /// separate class, so the two values are not shared.
        /// </summary>
        [XmlElement(ElementName = "DoseInstrumentOfMeasurementRepro")]
        public string DoseInstrumentOfMeasurementRepro { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// The 3D acceptance report adds the voltage and dose series, three readings plus an average
    /// each, under their checklist numbers.
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDAcceptanceTest : ReportDataResultAcceptanceTest
    {
        #region Public Constructors

        /// <summary>
        /// C# runs this class's field initializers (including Measurements) before the base
        /// constructor and its initializers (Id, Serials, Date). This body then runs last, and
        /// XmlSerializer overwrites any of these afterward.
        /// </summary>
        public ReportDataResultThreeDAcceptanceTest()
        {
            Version = 2.0;
            ReportType = ReportTypes.THREED_ACCEPTANCE;

            Footer = new ReportFooter();
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// A public field written under its own name. IsAcceptance is true here, and false in the
        /// 3D constancy class, which uses the same measurement type.
        /// </summary>
        public Xray3DMeasurements Measurements = new Xray3DMeasurements() { IsAcceptance = true };

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// 2D and 3D device is using shared equipment
        /// </summary>
        [XmlElement(ElementName = "AdjustmentDiaphragmsOk")]
        public TestResult AdjustmentDiaphragmsOk { get; set; }

        //
        // Strahlenschutzverordnung (StrlSchV), Anlage X (zu § 19 Absatz 2 Nummer 3), Teil B (Ersttest)
        //
        [XmlElement(ElementName = "InitialInstallation")]
        public Boolean InitialInstallation { get; set; }

        // 1.1
        [XmlElement(ElementName = "VoltageDeviationInTolerance")]
        public Boolean VoltageDeviationInTolerance { get; set; }

        // 1.1.1
        [XmlElement(ElementName = "VoltageMeasurementFirst")]
        public Double VoltageMeasurementFirst { get; set; }

        // 1.1.2
        [XmlElement(ElementName = "VoltageMeasurementSecond")]
        public Double VoltageMeasurementSecond { get; set; }

        // 1.1.3
        [XmlElement(ElementName = "VoltageMeasurementThird")]
        public Double VoltageMeasurementThird { get; set; }

        // 1.4
        [XmlElement(ElementName = "VoltageMeasurementAverage")]
        public Double VoltageMeasurementAverage { get; set; }

        // 1.5
        [XmlElement(ElementName = "VoltageInstrumentOfMeasurement")]
        public String VoltageInstrumentOfMeasurement { get; set; }

        // 2.1
        [XmlElement(ElementName = "DoseDeviationInTolerance")]
        public Boolean DoseDeviationInTolerance { get; set; }

        // 2.1.1
        [XmlElement(ElementName = "DoseMeasurementFirst")]
        public Double DoseMeasurementFirst { get; set; }

        // 2.1.2
        [XmlElement(ElementName = "DoseMeasurementSecond")]
        public Double DoseMeasurementSecond { get; set; }

        // 2.1.3
        [XmlElement(ElementName = "DoseMeasurementThird")]
        public Double DoseMeasurementThird { get; set; }

        // 2.4
        [XmlElement(ElementName = "DoseMeasurementAverage")]
        public Double DoseMeasurementAverage { get; set; }

        // 2.5
        [XmlElement(ElementName = "DoseInstrumentOfMeasurementVoltage")]
        public String DoseInstrumentOfMeasurementVoltage { get; set; }
        #endregion Public Properties
    }

    /// <summary>
    /// The 3D constancy report adds nothing beyond its measurements to the shared base fields.
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDConstancyTest : ReportDataResult
    {
        #region Public Constructors

        public ReportDataResultThreeDConstancyTest()
        {
            Version = 2.0;
            ReportType = ReportTypes.THREED_CONSTANCY;

            Footer = new ReportFooter();
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// IsAcceptance false marks these measurements as constancy rather than acceptance data.
        /// </summary>
        public Xray3DMeasurements Measurements = new Xray3DMeasurements() { IsAcceptance = false };

        #endregion Public Fields
    }

    /// <summary>
    /// Represents a acceptance test report 
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDDin6868AcceptanceTest : ReportDataResultAcceptanceTest
    {
        #region Public Constructors

        /// <summary>
        /// Same construction order as the other concrete reports, with ReportType set to the DIN
        /// 6868 acceptance value.
        /// </summary>
        public ReportDataResultThreeDDin6868AcceptanceTest()
        {
            Version = 2.0;
            ReportType = ReportTypes.THREED_DIN_ACCEPTANCE;

            Footer = new ReportFooter();
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// Uses the DIN measurement type rather than Xray3DMeasurements, with IsAcceptance true.
        /// </summary>
        public Xray3DDin68161Measurements Measurements = new Xray3DDin68161Measurements() { IsAcceptance = true };

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// These dose elements share names with the plain 3D acceptance report, but they are
        /// separate declarations in sibling classes.
        /// </summary>
        [XmlElement(ElementName = "DoseDeviationInTolerance")]
        public Boolean DoseDeviationInTolerance { get; set; }

        [XmlElement(ElementName = "DoseMeasurementFirst")]
        public Double DoseMeasurementFirst { get; set; }

        [XmlElement(ElementName = "DoseMeasurementSecond")]
        public Double DoseMeasurementSecond { get; set; }

        [XmlElement(ElementName = "DoseMeasurementThird")]
        public Double DoseMeasurementThird { get; set; }

        // 3.4
        [XmlElement(ElementName = "DoseMeasurementAverage")]
        public Double DoseMeasurementAverage { get; set; }
        #endregion Public Properties
    }

    /// <summary>
    /// Represents a constancy test report 
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDDin6868ConstancyTest : ReportDataResult
    {
        #region Public Constructors

        /// <summary>
        /// Sets the DIN 6868 constancy ReportType; Version and Footer follow the same pattern as
        /// the other constructors.
        /// </summary>
        public ReportDataResultThreeDDin6868ConstancyTest()
        {
            Version = 2.0;
            ReportType = ReportTypes.THREED_DIN_CONSTANCY;

            Footer = new ReportFooter();
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// Same DIN measurement type as the DIN acceptance report, but with IsAcceptance false.
        /// </summary>
        public Xray3DDin68161Measurements Measurements = new Xray3DDin68161Measurements() { IsAcceptance = false };

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// Monthly and yearly are two independent flags; this class sets neither, so both start
        /// false.
        /// </summary>
        [XmlElement(ElementName = "IsMonthlyConstancyTest")]
        public Boolean IsMonthlyConstancyTest { get; set; }

        [XmlElement(ElementName = "IsYearlyConstancyTest")]
        public Boolean IsYearlyConstancyTest { get; set; }

        [XmlElement(ElementName = "DoseInstrumentOfMeasurementRepro")]
        public string DoseInstrumentOfMeasurementRepro { get; set; }

        #endregion Public Properties
    }

    /// <summary>
    /// Represents a acceptance test report 
    /// </summary>
    [Serializable]
    public class ReportDataResultTwoDAcceptanceTest : ReportDataResultAcceptanceTest
    {
        #region Public Constructors

        /// <summary>
        /// The 2D acceptance constructor assigns the TWOD_ACCEPTANCE ReportType alongside Version
        /// and Footer.
        /// </summary>
        public ReportDataResultTwoDAcceptanceTest()
        {
            Version = 2.0;
            ReportType = ReportTypes.TWOD_ACCEPTANCE;
            Footer = new ReportFooter();
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// IsAcceptance true; the 2D constancy class uses the same measurement type with false.
        /// </summary>
        public Xray2DMeasurements Measurements = new Xray2DMeasurements() { IsAcceptance = true };

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// The Pan and Ceph flags are independent; the pan and ceph dose series below each hold
        /// three readings plus an average.
        /// </summary>
        [XmlElement(ElementName = "Pan")]
        public Boolean Pan { get; set; }

        [XmlElement(ElementName = "Ceph")]
        public Boolean Ceph { get; set; }

        /// <summary>
        /// 2D and 3D device is using separated equipment
        /// </summary>
        [XmlElement(ElementName = "AdjustmentPanDiaphragmsOk")]
        public TestResult AdjustmentPanDiaphragmsOk { get; set; }

        [XmlElement(ElementName = "AdjustmentCephDiaphragmsOk")]
        public TestResult AdjustmentCephDiaphragmsOk { get; set; }

        [XmlElement(ElementName = "ExposureSequencePanContinous")]
        public TestResult ExposureSequencePanContinous { get; set; }

        [XmlElement(ElementName = "ExposureSequenceCephContinous")]
        public TestResult ExposureSequenceCephContinous { get; set; }

        [XmlElement(ElementName = "SlicePositionPanOk")]
        public TestResult SlicePositionPanOk { get; set; }

        /// <summary>
        /// The attribute still applies to ImageReceiverDose despite the blank line that follows it.
        /// </summary>
        [XmlElement(ElementName = "ImageReceiverDose")]

        public Double ImageReceiverDose { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementFirst")]
        public Double PanDoseMeasurementFirst { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementSecond")]
        public Double PanDoseMeasurementSecond { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementThird")]
        public Double PanDoseMeasurementThird { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementAverage")]
        public Double PanDoseMeasurementAverage { get; set; }
        
        [XmlElement(ElementName = "CephDoseMeasurementFirst")]
        public Double CephDoseMeasurementFirst { get; set; }
        
        [XmlElement(ElementName = "CephDoseMeasurementSecond")]
        public Double CephDoseMeasurementSecond { get; set; }
        
        [XmlElement(ElementName = "CephDoseMeasurementThird")]
        public Double CephDoseMeasurementThird { get; set; }

        [XmlElement(ElementName = "CephDoseMeasurementAverage")]
        public Double CephDoseMeasurementAverage { get; set; }
        #endregion Public Properties

        [XmlElement(ElementName = "Instrument")]
        public String Instrument { get; set; }

        /// <summary>
        /// Marked obsolete with error set to false, so using it only warns at compile time. It is
        /// still serialized, which lets XML containing this element load.
        /// </summary>
        [Obsolete("MeasurementProcessMobile is deprecated, please use MeasurementProcessMobileA and MeasurementProcessMobileB instead.", false)]
        [XmlElement(ElementName = "MeasurementProcessMobile")]
        public Boolean MeasurementProcessMobile { get; set; }

        /// <summary>
        /// One of the two flags that take over from MeasurementProcessMobile.
        /// </summary>
        [XmlElement(ElementName = "MeasurementProcessMobileA")]
        public Boolean MeasurementProcessMobileA { get; set; }

        [XmlElement(ElementName = "MeasurementProcessMobileB")]
        public Boolean MeasurementProcessMobileB { get; set; }
    }

    /// <summary>
    /// Represents a constancy test report 
    /// </summary>
    [Serializable]
    public class ReportDataResultTwoDConstancyTest : ReportDataResult
    {
        #region Public Constructors

        /// <summary>
        /// The 2D constancy report sets its ReportType and Footer like the others.
        /// </summary>
        public ReportDataResultTwoDConstancyTest()
        {
            Version = 2.0;
            ReportType = ReportTypes.TWOD_CONSTANCY;
            Footer = new ReportFooter();
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// IsAcceptance false marks these 2D measurements as constancy data.
        /// </summary>
        public Xray2DMeasurements Measurements = new Xray2DMeasurements() { IsAcceptance = false };

        #endregion Public Fields
    }

    /// <summary>
    /// Each concrete report constructor creates one footer, so all of its members start null until
    /// set.
    /// </summary>
    [Serializable]
    public class ReportFooter
    {
        /// <summary>
        /// The element name must stay exactly as written for stored XML to map back onto this
        /// property.
        /// </summary>
        [XmlElement(ElementName = "Manufaturer")]
        public string Manufaturer { get; set; }

        [XmlElement(ElementName = "DentalDepot")]
        public string DentalDepot { get; set; }

        /// <summary>
        /// Nullable, so a footer can exist without a check date; no constructor in this file
        /// assigns it.
        /// </summary>
        [XmlElement(ElementName = "DateOfQualityCheck")]
        public DateTime? DateOfQualityCheck { get; set; }

        [XmlElement(ElementName = "NameOfTester")]
        public string NameOfTester { get; set; }
    }
}
