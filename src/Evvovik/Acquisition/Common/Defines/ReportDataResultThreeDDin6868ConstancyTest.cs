namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Constancy test report with 3D DIN 6868 related fields.
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDDin6868ConstancyTest : ReportDataResult
    {
        public ReportDataResultThreeDDin6868ConstancyTest()
        {
            this.Version = 1.0;
            this.ReportType = ReportTypes.THREED_DIN_CONSTANCY;
        }

        public Xray3DDin68161Measurements Measurements = new Xray3DDin68161Measurements()
        {
            IsAcceptance = false
        };

        [XmlElement(ElementName = "IsMonthlyConstancyTest")]
        public bool IsMonthlyConstancyTest { get; set; }

        [XmlElement(ElementName = "IsYearlyConstancyTest")]
        public bool IsYearlyConstancyTest { get; set; }

        [XmlElement(ElementName = "DoseInstrumentOfMeasurement")]
        public string DoseInstrumentOfMeasurement { get; set; }
    }
}
