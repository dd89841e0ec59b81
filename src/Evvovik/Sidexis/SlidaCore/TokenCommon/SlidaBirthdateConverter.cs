/*
 * Converts between Slida date strings and DateTime. Parsing tries German culture first and then
 * the exact layout "dd.MM.yyyy HH.mm.ss". Dates are written back as "dd.MM.yyyy". 1 January 1880
 * stands in when no date is given, and in X-ray control book mode both a missing date and that
 * placeholder date come out as an empty string.
 */
using System;
using System.Globalization;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class SlidaBirthdateConverter
    {
        public static DateTime ConvertToDateTime(string dateString)
        {
            DateTime dateTime;
            
            if (DateTime.TryParse(dateString, new CultureInfo("de"), DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }

            if (DateTime.TryParseExact(dateString, "dd.MM.yyyy HH.mm.ss", null, DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }

            // An unparseable string returns DateTime.MaxValue rather than throwing, so callers
            // must test for that value.
            return DateTime.MaxValue;
        }

        public static DateTime ConvertToDateTime(string dateString, string timeString)
        {
            // Date and time are joined with one space; e.g. "17.05.1990" and "08.30.00" give
            // "17.05.1990 08.30.00", which the exact fallback layout matches.
            string dateTimeString = dateString + " " + timeString;

            DateTime dateTime;
            
            if (DateTime.TryParse(dateTimeString, new CultureInfo("de"), DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }

            if (DateTime.TryParseExact(dateTimeString, "dd.MM.yyyy HH.mm.ss", null, DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }

            return DateTime.MaxValue;
        }

        public static string ConvertToString(DateTime? birthDateTime, bool isXRayControlBook = false)
        {
            if (birthDateTime != null)
            {
                if (isXRayControlBook)
                {
                    if (birthDateTime.Value.Day == 1 && birthDateTime.Value.Month == 1 && birthDateTime.Value.Year == 1880)
                    {
                        return string.Empty;
                    }
                }
                // The dots are literal in this custom format, so the output looks the same in
                // every culture.
                return birthDateTime.Value.ToString("dd.MM.yyyy");
            }

            if (isXRayControlBook) return string.Empty;

            var date = new DateTime(1880, 1, 1);
            return date.ToString("dd.MM.yyyy");
        }
    }
}
