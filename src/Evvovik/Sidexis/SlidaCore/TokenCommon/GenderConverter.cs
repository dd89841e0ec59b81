/*
 * Maps a gender letter to Sex, ignoring case: "M" gives male, "W" or "F" gives female, and
 * anything else, including null or empty, gives unknown.
 */
using System;
using VelnoLin.Tools;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class GenderConverter
    {
        public static Sex Convert(string genderString)
        {
            if (String.IsNullOrEmpty(genderString))
            {
                return Sex.Unknown;
            }

            switch (genderString.ToUpper())
            {
                case "M": return Sex.Male;
                case "W":
                case "F": return Sex.Female;
                default: return Sex.Unknown;
            }
        }
    }
}
