/*
 * Checks birth date strings: a string is valid only if it parses to a date, with the time dropped,
 * that is not later than now.
 */
using System;
using System.Globalization;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class BirthDateParser
    {
        public static bool IsValidBirthDate(string dateString)
        {
            return Parse(dateString).HasValue;
        }
        
        public static DateTime? Parse(string dateString)
        {
            var result = TryParse(dateString);
            // A parsed date later than DateTime.Now is turned into null, so a future birthday
            // makes IsValidBirthDate return false.
            if (result != null && (result > DateTime.Now))
            {
                result = null;
            }
            return result;
        }
        
        private static DateTime? TryParse(string dateString)
        {
            DateTime dateTime;

            if (DateTime.TryParse(dateString, new CultureInfo("de"), DateTimeStyles.None, out dateTime))
            {
                // A string that begins with its own parsed year, for example "1990-05-17", is
                // rejected; "17.05.1990" begins with "17" and is kept.
                if (dateString.StartsWith(dateTime.Date.Year.ToString()))
                {
                    return null;
                }

                return dateTime.Date;
            }

            // This is the fallback for the exact dotted layout, e.g. "17.05.1990 08.30.00", and
            // only the date part is returned.
            if (DateTime.TryParseExact(dateString, "dd.MM.yyyy HH.mm.ss", null, DateTimeStyles.None, out dateTime))
            {
                return dateTime.Date;
            }

            return null;
        }
    }
}
