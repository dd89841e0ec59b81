using System;

namespace VelnoLin.Presentation.Controls.PotiButton.Utilities
{
    /// <summary>
    /// Angle of a poti's segment: the range is made symmetric around the default value using the
    /// larger half, and the value's place in it is mapped onto 0° to 360° (0° pointing up).
    /// </summary>
    public static class PotiButtonCalculationHelper
    {
        public static double CalculateAngele(double maximum, double defaultValue, double minimum, double value)
        {
            var halfRange = Math.Max(maximum - defaultValue, defaultValue - minimum);
            var lower = defaultValue - halfRange;

            return (value - lower) * 360 / (2 * halfRange);
        }
    }
}
