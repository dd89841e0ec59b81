using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    #region Report0
    /// <summary>
    /// 2D measurements of the first defines version. Exposure values were typed in as text; the
    /// migration turns them into numbers.
    /// </summary>
    [Serializable]
    public class Xray2DMeasurements
    {
        public bool IsAcceptance { get; set; }

        [XmlElement(ElementName = "RadiationFieldPanResult")]
        public TestResult RadiationFieldPanResult { get; set; }

        [XmlElement(ElementName = "RadiationFieldCephResult")]
        public TestResult RadiationFieldCephResult { get; set; }

        [XmlElement(ElementName = "RadiationFieldTsaResult")]
        public TestResult RadiationFieldTsaResult { get; set; }

        [XmlElement(ElementName = "HighContrastPanResult")]
        public TestResult HighContrastPanResult { get; set; }

        [XmlElement(ElementName = "HighContrastCephResult")]
        public TestResult HighContrastCephResult { get; set; }

        [XmlElement(ElementName = "HighContrastTsaResult")]
        public TestResult HighContrastTsaResult { get; set; }

        [XmlElement(ElementName = "LowContrastPanResult")]
        public TestResult LowContrastPanResult { get; set; }

        [XmlElement(ElementName = "LowContrastCephResult")]
        public TestResult LowContrastCephResult { get; set; }

        [XmlElement(ElementName = "LowContrastTsaResult")]
        public TestResult LowContrastTsaResult { get; set; }

        [XmlElement(ElementName = "LinePairResolutionPanResult")]
        public TestResult LinePairResolutionPanResult { get; set; }

        [XmlElement(ElementName = "LinePairResolutionCephResult")]
        public TestResult LinePairResolutionCephResult { get; set; }

        [XmlElement(ElementName = "LinePairResolutionTsaResult")]
        public TestResult LinePairResolutionTsaResult { get; set; }

        [XmlElement(ElementName = "ArtefactsVisiblePanResult")]
        public TestResult ArtefactsVisiblePanResult { get; set; }

        [XmlElement(ElementName = "ArtefactsVisibleCephResult")]
        public TestResult ArtefactsVisibleCephResult { get; set; }

        [XmlElement(ElementName = "ArtefactsVisibleTsaResult")]
        public TestResult ArtefactsVisibleTsaResult { get; set; }

        [XmlElement(ElementName = "ExposureKVPan")]
        public string ExposureKVPan { get; set; }

        [XmlElement(ElementName = "ExposureKVCeph")]
        public string ExposureKVCeph { get; set; }

        [XmlElement(ElementName = "ExposureKVTsa")]
        public string ExposureKVTsa { get; set; }

        [XmlElement(ElementName = "ExposureMAPan")]
        public string ExposureMAPan { get; set; }

        [XmlElement(ElementName = "ExposureMACeph")]
        public string ExposureMACeph { get; set; }

        [XmlElement(ElementName = "ExposureMATsa")]
        public string ExposureMATsa { get; set; }

        [XmlElement(ElementName = "SerialNumberPhantomPan")]
        public string SerialNumberPhantomPan { get; set; }

        [XmlElement(ElementName = "SerialNumberPhantomCeph")]
        public string SerialNumberPhantomCeph { get; set; }

        [XmlElement(ElementName = "SerialNumberPhantomTsa")]
        public string SerialNumberPhantomTsa { get; set; }
    }
    #endregion

    /// <summary>
    /// Serial numbers printed on every report.
    /// </summary>
    [Serializable]
    public class ReportSerials
    {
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
    /// 3D measurements; the same elements as the current version.
    /// </summary>
    [Serializable]
    public class Xray3DMeasurements
    {
        public Xray3DMeasurements()
        {
            GrayValue = new ParamBaseClass();
            Snr = new ParamBaseClass();
            LowContrast = new ParamBaseClass();
            Mtf10 = new ParamBaseClass();
            LengthMeasurement = new ParamBaseClass();
        }

        public bool IsAcceptance { get; set; }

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
    /// DIN 6868-161 measurements. Whether the diaphragm edge was visible may be unanswered here;
    /// the migration stores an unanswered value as false.
    /// </summary>
    [Serializable]
    public class Xray3DDin68161Measurements
    {
        public Xray3DDin68161Measurements()
        {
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

        public bool IsAcceptance { get; set; }
        public ParamBaseClass Mtf10 { get; set; }
        public ParamBaseClass Mtf50 { get; set; }
        public ParamBaseClass SpatialResolution { get; set; }
        public ParamBaseClass AcceptanceIndicator { get; set; }
        public ParamBaseClass DoseAverage { get; set; }
        public ParamBaseClass IsoDose { get; set; }
        public ParamBaseClass HomogeneityValue { get; set; }
        public ParamBaseClass CNR { get; set; }
        public bool NoArtifactsVisible { get; set; }
        public bool? DiaphragmEdgeVisibleResult { get; set; }
        public bool DiaphragmControlChecked { get; set; }
        public ParamBaseClass MechanicalIntegrity { get; set; }
        public ParamBaseClass DoseVariation { get; set; }
        public ParamBaseClass MeasurementDevice { get; set; }
    }
    #endregion

    /// <summary>
    /// Footer of an acceptance report; the date of the check was typed in as text.
    /// </summary>
    [Serializable]
    public class ReportFooter
    {
        [XmlElement(ElementName = "Manufaturer")]
        public string Manufaturer { get; set; }

        [XmlElement(ElementName = "DentalDepot")]
        public string DentalDepot { get; set; }

        [XmlElement(ElementName = "DateOfQualityCheck")]
        public string DateOfQualityCheck { get; set; }

        [XmlElement(ElementName = "NameOfTester")]
        public string NameOfTester { get; set; }
    }
}
