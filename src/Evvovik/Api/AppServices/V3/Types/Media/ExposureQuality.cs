namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Exposure meter reading of an image: the measured Value against the Low, Optimum and High marks.
    /// </summary>
    public class ExposureQuality
    {
        public double Low { get; set; }

        public double Optimum { get; set; }

        public double High { get; set; }

        public double Value { get; set; }
    }
}
