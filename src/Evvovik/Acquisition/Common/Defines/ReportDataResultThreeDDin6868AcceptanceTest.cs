namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Ctos Data Result Acceptance Test with 3d DIN related fields.
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDDin6868AcceptanceTest : ReportDataResultAcceptanceTest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDataResultThreeDDin6868AcceptanceTest"/> class.
        /// </summary>
        public ReportDataResultThreeDDin6868AcceptanceTest()
        {
            // ReportType tells this DIN report apart from the plain 3D acceptance report, because
            // both derive from the same base.
            this.Version = 1.0;
            this.ReportType = ReportTypes.THREED_DIN_ACCEPTANCE;
        }

        /// <summary>
        /// Gets or sets the measurements.
        /// </summary>
        public Xray3DDin68161Measurements Measurements = new Xray3DDin68161Measurements()
        {
            IsAcceptance = true
        };

        /// <summary>
        /// Gets or sets a value indicating whether the dose deviation in tolerance.
        /// </summary>
        [XmlElement(ElementName = "DoseDeviationInTolerance")]
        public bool DoseDeviationInTolerance
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose measurement first.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementFirst")]
        public double DoseMeasurementFirst
        {
            // A double, unlike the int field of the same element name in the 3D acceptance report,
            // so files of one type cannot be read as the other without losing fractions.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose measurement second.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementSecond")]
        public double DoseMeasurementSecond
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose measurement third.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementThird")]
        public double DoseMeasurementThird
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the measurement average.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementAverage")]
        public double DoseMeasurementAverage
        {
            // The average is stored as given and is not derived from the three readings.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose instrument of measurement.
        /// </summary>
        [XmlElement(ElementName = "DoseInstrumentOfMeasurement")]
        public string DoseInstrumentOfMeasurement
        {
            get;
            set;
        }
    }
}
