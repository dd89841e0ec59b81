using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// The range (and the default) of each angle of a <see cref="Rotation"/>, in degrees.
    /// </summary>
    public sealed class RotationRange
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
