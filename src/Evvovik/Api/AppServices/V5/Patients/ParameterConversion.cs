/*
 * Parses request parameter strings into bounded integers. Blank text or an out-of-range number
 * falls back to a default when one is given; every other failure throws.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Patients
{
    public static class ParameterConversion
    {
        /// <summary>
        /// Examples with min 1, max 10 and default 5: "12" yields 5, "7" yields 7, and "abc" throws
        /// ArgumentException. "12" also throws when no default is given, as does blank text.
        /// </summary>
        public static ConversionResult<int> ToZeroPositiveInt(this string parameterValue, int? defaultValue, int min = 0, int max = Int32.MaxValue)
        {
            if (string.IsNullOrWhiteSpace(parameterValue) && defaultValue.HasValue)
            {
                return new ConversionResult<int>(defaultValue.Value, true, true);
            }

            int tmpValue;

            if (Int32.TryParse(parameterValue, out tmpValue))
            {
                if (tmpValue.InRange(min, max))
                {
                    return new ConversionResult<int>(tmpValue);
                }

                if (defaultValue.HasValue)
                {
                    return new ConversionResult<int>(defaultValue.Value, true, true);
                }

                {
                    throw new ArgumentException();
                }
            }

            {
                throw new ArgumentException();
            }
        }

        public static bool InRange(this int tmpValue, int lowerLimit, int upperLimit)
        {
            if (lowerLimit > upperLimit)
            {
                throw new ArgumentException("Lower limit can't be higher than upper limit");
            }

            // Both limits are inclusive, and an inverted range throws before any comparison is
            // made.
            return tmpValue >= lowerLimit && !(tmpValue > upperLimit);
        }
    }
}
