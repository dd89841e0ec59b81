namespace Evvovik.Acquisition.Common.Defines
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Cto Data Result Constancy Test with 3d related fields.
    /// </summary>
    [Serializable]
    public class ReportDataResultThreeDConstancyTest : ReportDataResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDataResultThreeDConstancyTest"/> class.
        /// </summary>
        public ReportDataResultThreeDConstancyTest()
        {
            // Constancy reports set IsAcceptance to false on their measurements. Acceptance
            // reports set it to true.
            this.Version = 1.0;
            this.ReportType = ReportTypes.THREED_CONSTANCY;
        }

        /// <summary>
        /// Gets or sets the measurements.
        /// </summary>
        public Xray3DMeasurements Measurements = new Xray3DMeasurements()
        {
            IsAcceptance = false
        };
    }
}
