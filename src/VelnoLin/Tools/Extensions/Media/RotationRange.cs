using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// The ranges, each with its default, that the angles of a <see cref="Rotation"/> are kept in.
    /// </summary>
    public class RotationRange
    {
        public RotationRange(RangeWithDefault<double> uRange, RangeWithDefault<double> vRange, RangeWithDefault<double> zRange)
        {
            URange = uRange;
            VRange = vRange;
            ZRange = zRange;
        }

        public RangeWithDefault<double> URange { get; }

        public RangeWithDefault<double> VRange { get; }

        public RangeWithDefault<double> ZRange { get; }
    }
}
