namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Cto Data Result Acceptance Test with 3d related fields.
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDAcceptanceTest : ReportDataResultAcceptanceTest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDataResultThreeDAcceptanceTest"/> class.
        /// </summary>
        public ReportDataResultThreeDAcceptanceTest()
        {
            // Version and ReportType are set here, so a deserialized instance keeps these values
            // unless the XML overrides them.
            this.Version = 1.0;
            this.ReportType = ReportTypes.THREED_ACCEPTANCE;
        }

        /// <summary>
        /// Gets or sets the measurements.
        /// </summary>
        public Xray3DMeasurements Measurements = new Xray3DMeasurements()
        {
            IsAcceptance = true
        };

        /// <summary>
        /// Gets or sets adjustment of diaphragms.
        /// </summary>
        [XmlElement(ElementName = "AdjustmentDiaphragmsOk")]
        public TestResult AdjustmentDiaphragmsOk
        {
            // This is separate from the inherited DiaphragmAdjustmentOk and has its own XML
            // element.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is acceptance test after initial installation.
        /// </summary>
        [XmlElement(ElementName = "InitialInstallation")]
        public bool InitialInstallation
        {
            // False by default, and also after deserializing XML that lacks the element.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the voltage deviation in tolerance.
        /// </summary>
        [XmlElement(ElementName = "VoltageDeviationInTolerance")]
        public bool VoltageDeviationInTolerance
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the voltage measurement first.
        /// </summary>
        [XmlElement(ElementName = "VoltageMeasurementFirst")]
        public int VoltageMeasurementFirst
        {
            // The three voltage readings and their average are ints, so fractional readings cannot
            // be stored.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the voltage measurement second.
        /// </summary>
        [XmlElement(ElementName = "VoltageMeasurementSecond")]
        public int VoltageMeasurementSecond
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the voltage measurement third.
        /// </summary>
        [XmlElement(ElementName = "VoltageMeasurementThird")]
        public int VoltageMeasurementThird
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the voltage measurement average.
        /// </summary>
        [XmlElement(ElementName = "VoltageMeasurementAverage")]
        public int VoltageMeasurementAverage
        {
            // The stored average is not computed from the three readings here, so it can disagree
            // with them.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the voltage instrument of measurement.
        /// </summary>
        [XmlElement(ElementName = "VoltageInstrumentOfMeasurement")]
        public string VoltageInstrumentOfMeasurement
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose deviation in tolerance.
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
        public int DoseMeasurementFirst
        {
            // The dose readings are ints here, while the DIN acceptance report stores them as
            // doubles under the same element names.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose measurement second.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementSecond")]
        public int DoseMeasurementSecond
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the dose measurement third.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementThird")]
        public int DoseMeasurementThird
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the measurement average.
        /// </summary>
        [XmlElement(ElementName = "DoseMeasurementAverage")]
        public int DoseMeasurementAverage
        {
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
