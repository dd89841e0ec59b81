/*
 * Records the current thread's UI culture and formatting culture at construction; later culture
 * changes are not picked up.
 */
using System.Globalization;

namespace Evvovik.Api.Planning.V3.Runtime.Settings
{
    public sealed class LanguageInfo
    {
        internal LanguageInfo()
        {
            UserCulture = CultureInfo.CurrentUICulture;
            SystemCulture = CultureInfo.CurrentCulture;
        }

        public CultureInfo UserCulture { get; private set; }

        public CultureInfo SystemCulture { get; private set; }
    }
}
