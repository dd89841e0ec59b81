/*
 * Serializable data holders for x-ray machine quality-check reports. They hold 2D test results,
 * exposure settings and phantom serials for the Pan, Ceph and Tsa modalities, serial numbers of
 * the device and its parts, general 3D image-quality measurements, and 3D measurements for DIN
 * 68161 reports. The classes have no logic beyond constructors. The two 3D classes pre-create
 * their ParamBaseClass members, so a new report never has null parameter objects. Most properties
 * fix their XML element names with XmlElement, but Xray3DDin68161Measurements and the IsAcceptance
 * properties use their property names, so renaming those changes the stored XML.
 */
using System;
using System.Xml.Serialization;
using Evvovik.Acquisition.Common.Defines;

namespace Evvovik.Acquisition.Common.DefinesCurrent
{
#region Report0
    /// <summary>
    /// Each test is stored three times, once per modality, with the suffixes Pan, Ceph and Tsa. A
    /// caller fills only the modalities the device has, and the rest keep their defaults.
    /// </summary>
    [Serializable]
    public class Xray2DMeasurements
    {
        /// <summary>
        /// XmlSerializer requires a public parameterless constructor, so keep this one if other
        /// constructors are added.
        /// </summary>
        public Xray2DMeasurements()
        {
        }

        /// <summary>
        /// With no XmlElement attribute, this serializes under its property name and defaults to
        /// false until set.
        /// </summary>
        public bool IsAcceptance { get; set; }

        /// <summary>
        /// test result of the radition field.
        /// </summary>
        /// <remarks>
        ///  x-Ray.0401 (1.0.0.0+)
        ///  x-Ray.0601 (1.0.0.0+)
        /// </remarks>
        [XmlElement(ElementName = "RadiationFieldPanResult")]
        public TestResult RadiationFieldPanResult { get; set; }
        /// <summary>
        /// Ceph counterpart of RadiationFieldPanResult; the summary and remarks above apply to all
        /// three modality variants.
        /// </summary>
        [XmlElement(ElementName = "RadiationFieldCephResult")]
        public TestResult RadiationFieldCephResult { get; set; }
        [XmlElement(ElementName = "RadiationFieldTsaResult")]
        public TestResult RadiationFieldTsaResult { get; set; }

        /// <summary>
        /// test result of the high contrast.
        /// </summary>
        /// <remarks>
        ///  x-Ray.0402 (1.0.0.0+)
        ///  x-Ray.0602 (1.0.0.0+)
        /// </remarks>
        [XmlElement(ElementName = "HighContrastPanResult")]
        public TestResult HighContrastPanResult { get; set; }
        [XmlElement(ElementName = "HighContrastCephResult")]
        public TestResult HighContrastCephResult { get; set; }
        [XmlElement(ElementName = "HighContrastTsaResult")]
        public TestResult HighContrastTsaResult { get; set; }

        /// <summary>
        /// test result of the low contrast.
        /// </summary>
        /// <remarks>
        ///  x-Ray.0403 (1.0.0.0+)
        ///  x-Ray.0603 (1.0.0.0+)
        /// </remarks>
        [XmlElement(ElementName = "LowContrastPanResult")]
        public TestResult LowContrastPanResult { get; set; }
        [XmlElement(ElementName = "LowContrastCephResult")]
        public TestResult LowContrastCephResult { get; set; }
        [XmlElement(ElementName = "LowContrastTsaResult")]
        public TestResult LowContrastTsaResult { get; set; }

        /// <summary>
        /// test result of the line pair resolution.
        /// </summary>
        /// <remarks>
        ///  x-Ray.0405 (1.0.0.0+)
        ///  x-Ray.0605 (1.0.0.0+)
        /// </remarks>
        [XmlElement(ElementName = "LinePairResolutionPanResult")]
        public TestResult LinePairResolutionPanResult { get; set; }
        [XmlElement(ElementName = "LinePairResolutionCephResult")]
        public TestResult LinePairResolutionCephResult { get; set; }
        [XmlElement(ElementName = "LinePairResolutionTsaResult")]
        public TestResult LinePairResolutionTsaResult { get; set; }

        /// <summary>
        /// test result of the artifacts visible.
        /// </summary>
        /// <remarks>
        ///  x-Ray.0406 (1.0.0.0+)
        ///  x-Ray.0606 (1.0.0.0+)
        /// </remarks>
        [XmlElement(ElementName = "ArtefactsVisiblePanResult")]
        public TestResult ArtefactsVisiblePanResult { get; set; }
        [XmlElement(ElementName = "ArtefactsVisibleCephResult")]
        public TestResult ArtefactsVisibleCephResult { get; set; }
        [XmlElement(ElementName = "ArtefactsVisibleTsaResult")]
        public TestResult ArtefactsVisibleTsaResult { get; set; }

        /// <summary>
        /// Exposure settings, used for acceptance test image acquisition.
        /// </summary>
        [XmlElement(ElementName = "ExposureKVPan")]
        public double ExposureKVPan { get; set; }
        /// <summary>
        /// Exposure values are non-nullable doubles, so an unset modality serializes as 0 and
        /// cannot be told apart from a real zero reading.
        /// </summary>
        [XmlElement(ElementName = "ExposureKVCeph")]
        public double ExposureKVCeph { get; set; }
        [XmlElement(ElementName = "ExposureKVTsa")]
        public double ExposureKVTsa { get; set; }
        [XmlElement(ElementName = "ExposureMAPan")]
        public double ExposureMAPan { get; set; }
        [XmlElement(ElementName = "ExposureMACeph")]
        public double ExposureMACeph { get; set; }
        [XmlElement(ElementName = "ExposureMATsa")]
        public double ExposureMATsa { get; set; }

        /// <summary>
        /// Phantom serial numbers are identifers for the test targets.
        /// </summary>
        [XmlElement(ElementName = "SerialNumberPhantomPan")]
        public string SerialNumberPhantomPan { get; set; }
        /// <summary>
        /// The summary above SerialNumberPhantomPan also covers the Ceph and Tsa phantom serials;
        /// an unset serial stays null.
        /// </summary>
        [XmlElement(ElementName = "SerialNumberPhantomCeph")]
        public string SerialNumberPhantomCeph { get; set; }
        [XmlElement(ElementName = "SerialNumberPhantomTsa")]
        public string SerialNumberPhantomTsa { get; set; }
    }
    #endregion

    /// <summary>
    /// Every member is a string that stays null until assigned. XmlSerializer writes no element for
    /// a null string, so missing parts simply produce no element.
    /// </summary>
    [Serializable]
    public class ReportSerials
    {
        public ReportSerials()
        {
        }

        [XmlElement(ElementName = "SerialDevice")]
        public string SerialDevice { get; set; }
        [XmlElement(ElementName = "SerialXrayRadiator")]
        public string SerialXrayRadiator { get; set; }
        [XmlElement(ElementName = "SerialXrayTube")]
        public string SerialXrayTube { get; set; }
        [XmlElement(ElementName = "SerialPanSensor")]
        public string SerialPanSensor { get; set; }
        [XmlElement(ElementName = "SerialCephSensor")]
        public string SerialCephSensor { get; set; }
        [XmlElement(ElementName = "SerialTsaSensor")]
        public string SerialTsaSensor { get; set; }
        [XmlElement(ElementName = "SerialThreeDSensor")]
        public string SerialThreeDSensor { get; set; }
        [XmlElement(ElementName = "SerialBof")]
        public string SerialBof { get; set; }
        [XmlElement(ElementName = "SerialTestbody")]
        public string SerialTestbody { get; set; }
        [XmlElement(ElementName = "SerialConeCollimator")]
        public string SerialConeCollimator { get; set; }
    }
    #region Report2
    /// <summary>
    /// Holds 3D measurements as five ParamBaseClass parameters plus three pass/fail TestResult
    /// values.
    /// </summary>
    [Serializable]
    public class Xray3DMeasurements
    {
        public Xray3DMeasurements()
        {
            // Creating the parameter objects here lets callers set their contents without null
            // checks. On deserialization the constructor runs first, so any element missing from
            // the XML keeps its fresh default object. The TestResult properties are not
            // initialized here.
            GrayValue = new ParamBaseClass();
            Snr = new ParamBaseClass();
            LowContrast = new ParamBaseClass();
            Mtf10 = new ParamBaseClass();
            LengthMeasurement = new ParamBaseClass();
        }
        /// <summary>
        /// Quality check is an engineering report when IsAcceptance = false, or a DIN report when IsAcceptance = false
        /// </summary>
        public bool IsAcceptance { get; set; }

        /// <summary>
        /// The element names match the property names here, so the attributes only pin the XML
        /// names against future renames.
        /// </summary>
        [XmlElement(ElementName = "GrayValue")]
        public ParamBaseClass GrayValue { get; set; }

        [XmlElement(ElementName = "Snr")]
        public ParamBaseClass Snr { get; set; }

        [XmlElement(ElementName = "LowContrast")]
        public ParamBaseClass LowContrast { get; set; }

        [XmlElement(ElementName = "Mtf10")]
        public ParamBaseClass Mtf10 { get; set; }

        [XmlElement(ElementName = "NoArtifactsVisibleResult")]
        public TestResult NoArtifactsVisibleResult { get; set; }

        [XmlElement(ElementName = "DiaphragmEdgeVisibleResult")]
        public TestResult DiaphragmEdgeVisibleResult { get; set; }

        [XmlElement(ElementName = "LengthMeasurement")]
        public ParamBaseClass LengthMeasurement { get; set; }

        [XmlElement(ElementName = "HighContrastResult")]
        public TestResult HighContrastResult { get; set; }
    }
    #endregion

    #region Report3
    /// <summary>
    /// Holds 3D DIN 68161 measurements. None of its properties carry XmlElement attributes, so each
    /// element name follows its property name and renaming a property breaks reading stored
    /// reports.
    /// </summary>
    [Serializable]
    public class Xray3DDin68161Measurements
    {
        public Xray3DDin68161Measurements()
        {
            // Creates one ParamBaseClass for each of the eleven ParamBaseClass properties, so none
            // is null after construction. During deserialization, any element absent from the XML
            // keeps its default object.
            Mtf10 = new ParamBaseClass();
            Mtf50 = new ParamBaseClass();
            SpatialResolution = new ParamBaseClass();
            AcceptanceIndicator = new ParamBaseClass();
            DoseAverage = new ParamBaseClass();
            IsoDose = new ParamBaseClass();
            HomogeneityValue = new ParamBaseClass();
            CNR = new ParamBaseClass();
            MechanicalIntegrity = new ParamBaseClass();
            DoseVariation = new ParamBaseClass();
            MeasurementDevice = new ParamBaseClass();
        }

        /// <summary>
        /// Quality check is an engineering report when IsAcceptance = false, or a DIN report when IsAcceptance = false
        /// </summary>
        public bool IsAcceptance { get; set; }

        public ParamBaseClass Mtf10 { get; set; }

        public ParamBaseClass Mtf50 { get; set; }

        public ParamBaseClass SpatialResolution { get; set; }

        public ParamBaseClass AcceptanceIndicator { get; set; }

        public ParamBaseClass DoseAverage { get; set; }

        public ParamBaseClass IsoDose { get; set; }

        public ParamBaseClass HomogeneityValue { get; set; }

        public ParamBaseClass CNR { get; set; }

        /// <summary>
        /// Unlike the TestResult values in Xray3DMeasurements, these three checks are plain bools.
        /// They default to false, so an unset check reads the same as a failed one.
        /// </summary>
        public bool NoArtifactsVisible { get; set; }

        public bool DiaphragmEdgeVisibleResult { get; set; }

        /// <summary>
        /// Has no counterpart in Xray3DMeasurements.
        /// </summary>
        public bool DiaphragmControlChecked { get; set; }

        public ParamBaseClass MechanicalIntegrity { get; set; }

        public ParamBaseClass DoseVariation { get; set; }

        /// <summary>
        /// Last of the pre-initialized parameter objects; a new ParamBaseClass property needs a
        /// matching line in the constructor to keep the no-null rule.
        /// </summary>
        public ParamBaseClass MeasurementDevice { get; set; }
    }
    #endregion
}
