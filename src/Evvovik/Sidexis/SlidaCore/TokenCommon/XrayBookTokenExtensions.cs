/*
 * Writes a dose area product onto an X-ray book token as text. Nothing happens for a null token or
 * a null value.
 */
using System.Globalization;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public static class XrayBookTokenExtensions
    {
        public static void PopulateDoseAreaProductIfTokenAndValueAreValid(this IXrayBookToken xrayBookToken, double? effectiveDap)
        {
            if (xrayBookToken == null)
            {
                return;
            }

            if (effectiveDap != null)
            {
                // The value is multiplied by 100 and formatted with two decimals and a point
                // separator in any culture; e.g. 0.1234 becomes "12.34".
                xrayBookToken.DoseAreaProduct = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", effectiveDap * 100);
            }
        }
    }
}
