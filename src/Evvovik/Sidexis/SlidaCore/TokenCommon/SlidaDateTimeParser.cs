/*
 * Joins a date and a time string with a space and parses the result, first with German culture
 * and, only if that fails, with the exact layout "dd.MM.yyyy HH.mm.ss". On failure the out value
 * is default(DateTime).
 */
using System;
using System.Globalization;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public static class SlidaDateTimeParser
    {
        public static bool TryParseDateTime(string dateString, string timeString, out DateTime dateTime)
        {
            var dateTimeString = string.Format("{0} {1}", dateString, timeString);
            return DateTime.TryParse(dateTimeString, new CultureInfo("de"), DateTimeStyles.None, out dateTime) ||
                   DateTime.TryParseExact(dateTimeString, "dd.MM.yyyy HH.mm.ss", null, DateTimeStyles.None,
                       out dateTime);
        }
    }
}
