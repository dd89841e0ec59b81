/*
 * Turns a SlidaGender into its one-character Slida code: "M" for male, "F" for female and "?" for
 * any other value.
 */
using Evvovik.Galdedor.SlidaCore.TokenCommon;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class SlidaGenderConverter
    {
        public static string ConvertToString(SlidaGender slidaGender)
        {
            switch (slidaGender)
            {
                case SlidaGender.Male:
                    return "M";

                case SlidaGender.Female:
                    return "F";

                default:
                    return "?";
            }
        }
    }
}
