namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Auto-correction value recorded at acquisition.
    /// </summary>
    public class AutoCorrAcquisitionInfo
    {
        public double AutoCal { get; set; }
    }
}
