namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The exposure meter reading of the S4.2 acquisition record with its low, optimum and high bounds.
    /// </summary>
    public class ExposureQualityS42
    {
        public double Low { get; set; }

        public double Optimum { get; set; }

        public double High { get; set; }

        public double Value { get; set; }
    }
}
