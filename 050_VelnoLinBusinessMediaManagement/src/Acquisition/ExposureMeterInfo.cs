using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>
    /// Every field is readonly with no constructor setting it, so all four readings always stay
    /// 0.0.
    /// </summary>
    public class ExposureMeterInfo : IExposureMeterInfo
    {
        private readonly double _low;
        private readonly double _high;
        private readonly double _optimum;
        private readonly double _value;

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
