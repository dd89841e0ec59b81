/*
 * Holds a single non-nullable AutoCal value, which reads zero when never set.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class AutoCorrAcquisitionInfo
    {
        public double AutoCal { get; set; }
    }
}
