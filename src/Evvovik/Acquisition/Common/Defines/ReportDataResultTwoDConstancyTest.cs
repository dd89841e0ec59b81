namespace Evvovik.Acquisition.Common.Defines
{
    using System;

    /// <summary>
    /// Constancy test report with 2D related fields.
    /// </summary>
    [Serializable]
    public class ReportDataResultTwoDConstancyTest : ReportDataResult
    {
        public ReportDataResultTwoDConstancyTest()
        {
            this.Version = 1.0;
            this.ReportType = ReportTypes.TWOD_CONSTANCY;
        }

        public Xray2DMeasurements Measurements = new Xray2DMeasurements()
        {
            IsAcceptance = false
        };
    }
}
