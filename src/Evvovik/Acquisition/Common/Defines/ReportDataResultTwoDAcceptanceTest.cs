namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Acceptance test report with 2D related fields. Dose readings were typed in as text.
    /// </summary>
    [Serializable]
    public class ReportDataResultTwoDAcceptanceTest : ReportDataResultAcceptanceTest
    {
        public ReportDataResultTwoDAcceptanceTest()
        {
            this.Version = 1.0;
            this.ReportType = ReportTypes.TWOD_ACCEPTANCE;
        }

        public Xray2DMeasurements Measurements = new Xray2DMeasurements()
        {
            IsAcceptance = true
        };

        [XmlElement(ElementName = "Pan")]
        public bool Pan { get; set; }

        [XmlElement(ElementName = "Ceph")]
        public bool Ceph { get; set; }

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

        [XmlElement(ElementName = "ImageReceiverDose")]
        public string ImageReceiverDose { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementFirst")]
        public string PanDoseMeasurementFirst { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementSecond")]
        public string PanDoseMeasurementSecond { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementThird")]
        public string PanDoseMeasurementThird { get; set; }

        [XmlElement(ElementName = "PanDoseMeasurementAverage")]
        public string PanDoseMeasurementAverage { get; set; }

        [XmlElement(ElementName = "CephDoseMeasurementFirst")]
        public string CephDoseMeasurementFirst { get; set; }

        [XmlElement(ElementName = "CephDoseMeasurementSecond")]
        public string CephDoseMeasurementSecond { get; set; }

        [XmlElement(ElementName = "CephDoseMeasurementThird")]
        public string CephDoseMeasurementThird { get; set; }

        [XmlElement(ElementName = "CephDoseMeasurementAverage")]
        public string CephDoseMeasurementAverage { get; set; }

        [XmlElement(ElementName = "Instrument")]
        public string Instrument { get; set; }
    }
}
