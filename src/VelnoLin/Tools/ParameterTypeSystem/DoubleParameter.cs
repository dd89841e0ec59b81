using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// Represents a <see cref="double"/> parameter which has a minimum and maximum allowed value.
    /// </summary>
    internal class DoubleParameter : BaseParameter<double>, IDoubleRuntimeParameter
    {
        /// <summary>
        /// Creates an instance of a <see cref="DoubleParameter"/>.
        /// </summary>
        public DoubleParameter(string name, Func<double> getValue, Action<double> setValue, double minValue, double maxValue) : base(name, getValue, setValue)
        {
            // The bounds are not checked against each other; if MinValue exceeds MaxValue, a value
            // above MaxValue becomes MaxValue.
            MinValue = minValue;
            MaxValue = maxValue;
        }

        /// <summary>
        /// The minimum allowed value.
        /// </summary>
        public double MinValue { get; private set; }

        /// <summary>
        /// The maximum allowed value.
        /// </summary>
        public double MaxValue { get; private set; }

        /// <inheritdoc/>
        public override void SetValue(double value)
        {
            // Out-of-range values are clamped, not rejected: with MinValue 0 and MaxValue 10,
            // setting 15 stores 10 and setting -2 stores 0.
            if (value > MaxValue)
            {
                value = MaxValue;
            }

            else if (value < MinValue)
            {
                value = MinValue;
            }

            base.SetValue(value);
        }
    }
}
