/*
 * Validates and converts tooth numbers held as strings, using FDI two-digit codes as the input
 * form. IsValid parses the string to an integer and checks it against eight ranges, one per
 * quadrant: 11–18 through 41–48 for permanent teeth and 51–55 through 81–85 for primary teeth.
 * Localize passes FDI strings through untouched or, when the ADA schema is selected, hands them to
 * a lookup that returns a two-digit ADA number for a permanent tooth or a letter for a primary
 * tooth. Localize does not call IsValid, so a caller that needs validation must check first.
 */
using System;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Represents a numbering schema for teeth.
    /// </summary>
    public static class ToothString
    {
        /// <summary>
        /// Checks whether the string is a valid FDI tooth number, for permanent or primary teeth.
        /// </summary>
        public static bool IsValid(this string toothNumberString)
        {
            int toothNumber;
            // int.TryParse accepts surrounding whitespace, a leading sign and leading zeros, so "
            // 11", "+11" and "011" all pass as 11; null or non-numeric text makes it return false.
            if(!int.TryParse(toothNumberString, out toothNumber))
            {
                return false;
            }

            // FDI numbering system, permanent teeth
            if ((toothNumber >= 11 && toothNumber <= 18) ||
                (toothNumber >= 21 && toothNumber <= 28) ||
                (toothNumber >= 31 && toothNumber <= 38) ||
                (toothNumber >= 41 && toothNumber <= 48))
                return true;

            // FDI numbering system, primary teeth
            if ((toothNumber >= 51 && toothNumber <= 55) ||
                (toothNumber >= 61 && toothNumber <= 65) ||
                (toothNumber >= 71 && toothNumber <= 75) ||
                (toothNumber >= 81 && toothNumber <= 85))
                return true;

            // Numbers between or outside the quadrant ranges are rejected here, for example 19,
            // 29, 56 or 0.
            return false;
        }

        /// <summary>
        /// Gets tooth number from FDI to the tooth number schema in use.
        /// </summary>
        /// <param name="toothNumberString">Tooth number in FDI (Federation Dentaire Internationale)</param>
        /// <param name="isDentalSchemaFdi">True for FDI and false for ADA.</param>
        /// <returns>Gets the tooth number based on the tooth numbering notation</returns>
        public static string Localize(this string toothNumberString, bool isDentalSchemaFdi)
        {
            // Any false value selects ADA; true returns the input unchanged with no validation, so
            // an invalid or null string comes back exactly as given.
            if (!isDentalSchemaFdi)
            {
                return TryGetADAToothNumber(toothNumberString);
            }

            return toothNumberString;
        }

        /// <summary>
        /// Gets tooth number from FDI to ADA tooth number schema.
        /// </summary>
        /// <param name="fdiToothNumber">Tooth number in FDI (Federation Dentaire Internationale)</param>
        /// <returns>Tooth number in ADA, or an empty string for an unknown FDI number.</returns>
        private static string TryGetADAToothNumber(object fdiToothNumber)
        {
            // Matching is exact, case-sensitive string equality, so inputs such as "011" or " 11"
            // that IsValid accepts have no case here and fall through to the empty result; a null
            // input matches no string pattern either.
            switch (fdiToothNumber)
            {
                // Upper right permanent teeth are numbered from the highest FDI code down: 18
                // becomes 01 and 11 becomes 08; the upper left then continues with 21 as 09 up to
                // 28 as 16.
                case string _ when (string)fdiToothNumber == "18":
                    return "01";
                case string _ when (string)fdiToothNumber == "17":
                    return "02";
                case string _ when (string)fdiToothNumber == "16":
                    return "03";
                case string _ when (string)fdiToothNumber == "15":
                    return "04";
                case string _ when (string)fdiToothNumber == "14":
                    return "05";
                case string _ when (string)fdiToothNumber == "13":
                    return "06";
                case string _ when (string)fdiToothNumber == "12":
                    return "07";
                case string _ when (string)fdiToothNumber == "11":
                    return "08";
                case string _ when (string)fdiToothNumber == "21":
                    return "09";
                case string _ when (string)fdiToothNumber == "22":
                    return "10";
                case string _ when (string)fdiToothNumber == "23":
                    return "11";
                case string _ when (string)fdiToothNumber == "24":
                    return "12";
                case string _ when (string)fdiToothNumber == "25":
                    return "13";
                case string _ when (string)fdiToothNumber == "26":
                    return "14";
                case string _ when (string)fdiToothNumber == "27":
                    return "15";
                case string _ when (string)fdiToothNumber == "28":
                    return "16";
                // Lower teeth carry the count on in one sequence: ADA 17 to 24 come from FDI 38
                // down to 31, and ADA 25 to 32 from FDI 41 up to 48, so 48 maps to 32 and 41 to
                // 25.
                case string _ when (string)fdiToothNumber == "48":
                    return "32";
                case string _ when (string)fdiToothNumber == "47":
                    return "31";
                case string _ when (string)fdiToothNumber == "46":
                    return "30";
                case string _ when (string)fdiToothNumber == "45":
                    return "29";
                case string _ when (string)fdiToothNumber == "44":
                    return "28";
                case string _ when (string)fdiToothNumber == "43":
                    return "27";
                case string _ when (string)fdiToothNumber == "42":
                    return "26";
                case string _ when (string)fdiToothNumber == "41":
                    return "25";
                case string _ when (string)fdiToothNumber == "31":
                    return "24";
                case string _ when (string)fdiToothNumber == "32":
                    return "23";
                case string _ when (string)fdiToothNumber == "33":
                    return "22";
                case string _ when (string)fdiToothNumber == "34":
                    return "21";
                case string _ when (string)fdiToothNumber == "35":
                    return "20";
                case string _ when (string)fdiToothNumber == "36":
                    return "19";
                case string _ when (string)fdiToothNumber == "37":
                    return "18";
                case string _ when (string)fdiToothNumber == "38":
                    return "17";
                // Primary teeth get single letters instead of numbers: 55 down to 51 become A to
                // E, and 61 up to 65 continue with F to J.
                case string _ when (string)fdiToothNumber == "55":
                    return "A";
                case string _ when (string)fdiToothNumber == "54":
                    return "B";
                case string _ when (string)fdiToothNumber == "53":
                    return "C";
                case string _ when (string)fdiToothNumber == "52":
                    return "D";
                case string _ when (string)fdiToothNumber == "51":
                    return "E";
                case string _ when (string)fdiToothNumber == "61":
                    return "F";
                case string _ when (string)fdiToothNumber == "62":
                    return "G";
                case string _ when (string)fdiToothNumber == "63":
                    return "H";
                case string _ when (string)fdiToothNumber == "64":
                    return "I";
                case string _ when (string)fdiToothNumber == "65":
                    return "J";
                // In the lower left primary quadrant the letters run against FDI order, 75 as K up
                // to 71 as O; the lower right then goes 81 to 85 as P to T, so the letters form
                // one run from K through T.
                case string _ when (string)fdiToothNumber == "71":
                    return "O";
                case string _ when (string)fdiToothNumber == "72":
                    return "N";
                case string _ when (string)fdiToothNumber == "73":
                    return "M";
                case string _ when (string)fdiToothNumber == "74":
                    return "L";
                case string _ when (string)fdiToothNumber == "75":
                    return "K";
                case string _ when (string)fdiToothNumber == "81":
                    return "P";
                case string _ when (string)fdiToothNumber == "82":
                    return "Q";
                case string _ when (string)fdiToothNumber == "83":
                    return "R";
                case string _ when (string)fdiToothNumber == "84":
                    return "S";
                case string _ when (string)fdiToothNumber == "85":
                    return "T";
            }

            // Reached for any string without a case above, and for null, so an empty string is the
            // signal that there is no ADA equivalent; Localize returns it to the caller as is.
            return String.Empty;
        }
    }
}
