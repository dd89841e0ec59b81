/*
 * Carries the exposure meter reading that AcquisitionInfo may hold as its optional exposure part;
 * the four numbers are set only by the constructor and read back through the interface properties.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>
    /// The exposure meter reading with its bounds, fixed at construction.
    /// </summary>
    public class ExposureMeterInfo : IExposureMeterInfo
    {
        private readonly double _low;
        private readonly double _high;
        private readonly double _optimum;
        private readonly double _value;

        /// <summary>
        /// Stores the values as given, without checking that low is below high or that the optimum
        /// or value lies between them.
        /// </summary>
        public ExposureMeterInfo(double low, double high, double optimum, double value)
        {
            _low = low;
            _high = high;
            _optimum = optimum;
            _value = value;
        }

        /// <inheritdoc/>
        public double Low => _low;

        /// <inheritdoc/>
        public double High => _high;

        /// <inheritdoc/>
        public double Optimum => _optimum;

        /// <inheritdoc/>
        public double Value => _value;
    }
}
