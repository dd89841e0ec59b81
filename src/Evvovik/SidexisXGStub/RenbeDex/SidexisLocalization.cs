using System.Globalization;
using Microsoft.Win32;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    /// <summary>
    /// The language identifiers (LCIDs) that the legacy XG components take: always those of a specific culture.
    /// </summary>
    public static class SidexisLocalization
    {
        private const string LocalizeKey = "HKEY_CURRENT_USER\\SOFTWARE\\Evvovik\\SIDEXIS4\\Localize";

        /// <summary>
        /// The LCID of the specific culture of the given culture name ("de" gives that of "de-DE").
        /// </summary>
        public static int CreateSpecificCultureForXG(string cultureName)
        {
            return CultureInfo.CreateSpecificCulture(cultureName).LCID;
        }

        /// <summary>
        /// The user's language as the language settings stored it (the LCID under the user's Localize key),
        /// else that of the current UI culture.
        /// </summary>
        public static int GetUserCultureLCIDForXG()
        {
            if (Registry.GetValue(LocalizeKey, "LCID", null) is int lcid)
            {
                return CreateSpecificCultureForXG(CultureInfo.GetCultureInfo(lcid).Name);
            }

            return CreateSpecificCultureForXG(CultureInfo.CurrentUICulture.Name);
        }
    }
}
