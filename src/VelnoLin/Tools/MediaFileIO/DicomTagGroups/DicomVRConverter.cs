/*
 * Extension methods convert DICOM value-representation strings into nullable .NET values and turn
 * DateTime values back into DICOM date and time text. Each parser returns null when the input is
 * null or does not match, rather than throwing. The Generate methods build text in the same
 * layouts the parsers accept, and GenerateDicomDateTime joins the date and time writers.
 */
using System;
using System.Globalization;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Converts value represenatations (VR) between DICOM representation and .NET representation.
    /// </summary>
    public static class DicomVRConverter
    {
        /// <summary>
        /// Attempts converting DA representation to DateTime.
        /// </summary>
        public static DateTime? ParseDicomDate(this string value)
        {
            // Only the full eight-digit form is accepted, so a shorter text such as "202001"
            // returns null.
            if (value is not null && DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
                return dateValue;

            return null;
        }

        internal static string GenerateDicomDate(this DateTime value)
        {
            // Zero-padded fields give exactly eight digits, which is the same layout
            // ParseDicomDate reads.
            return string.Format("{0:0000}{1:00}{2:00}", value.Year, value.Month, value.Day);
        }

        /// <summary>
        /// Attempts converting TM representation to DateTime.
        /// </summary>
        public static DateTime? ParseDicomTime(this string value)
        {
            // The length check restricts this branch to exactly six characters, so partial times
            // such as "1430" return null; with no date in the text, the parsed DateTime gets the
            // current date.
            if (value is not null && value.Length == "HHmmss".Length &&
                DateTime.TryParseExact(value, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
                return dateValue;

            // The fractional form must be exactly 13 characters, so "143015.5" (8 characters)
            // matches neither branch and returns null.
            if (value is not null && value.Length == "HHmmss.ffffff".Length &&
                DateTime.TryParseExact(value, "HHmmss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                return dateValue;

            return null;
        }

        internal static string GenerateDicomTime(this DateTime value)
        {
            // Milliseconds are scaled to microseconds for the six-digit fraction, so 250 ms is
            // written as ".250000"; precision below a millisecond is lost.
            return string.Format("{0:00}{1:00}{2:00}.{3:000000}", value.Hour, value.Minute, value.Second, value.Millisecond * 1000);
        }

        /// <summary>
        /// Attempts converting DT representation to DateTime.
        /// </summary>
        public static DateTime? ParseDicomDateTime(this string value)
        {
            if (value is null)
                return null;

            if (value.Length == "yyyyMMddHHmmss".Length &&
                DateTime.TryParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
                return dateValue;

            // This is the 21-character layout produced by GenerateDicomDateTime, so its output
            // parses back here.
            if (value.Length == "yyyyMMddHHmmss.ffffff".Length &&
                DateTime.TryParseExact(value, "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                return dateValue;

            return null;
        }

        public static string GenerateDicomDateTime(this DateTime value)
        {
            // The date (8 characters) followed by the time (13 characters) gives the 21-character
            // form "yyyyMMddHHmmss.ffffff".
            return value.GenerateDicomDate() + value.GenerateDicomTime();
        }

        /// <summary>
        /// Attempts converting UL representation to UInt32.
        /// </summary>
        internal static uint? ParseDicomUnsignedLong(this string value)
        {
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, but a
            // negative value such as "-1" does not fit a uint and returns null.
            if (value is not null && uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint intValue))
                return intValue;

            return null;
        }

        /// <summary>
        /// Attemps converting IS representation to Int32.
        /// </summary>
        internal static int? ParseDicomIntegerString(this string value)
        {
            // A leading or trailing sign and surrounding whitespace are allowed, so " 12" and
            // "-5" parse as integers.
            if (value is not null && int.TryParse(value, NumberStyles.Integer | NumberStyles.AllowTrailingSign, CultureInfo.InvariantCulture, out int intValue))
                return intValue;

            return null;
        }

        /// <summary>
        /// Attemptings converting US representation to UInt16.
        /// </summary>
        internal static ushort? ParseDicomUnsignedShortString(this string value)
        {
            if (value is not null && ushort.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ushort intValue))
                return intValue;

            return null;
        }

        /// <summary>
        /// Attempts converting DS representation to Double.
        /// </summary>
        internal static double? ParseDicomDecimalString(this string value)
        {
            // Turning a comma into a period lets "1,5" parse as 1.5; a null input becomes an empty
            // string, which fails the parse below.
            value = value?.Replace(',', '.') ?? "";
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
                return null;
            return doubleValue;
        }

        /// <summary>
        /// Attempts convert DS pair to 2D Double Vector.
        /// </summary>
        internal static double[] ParseVec2D(this string value)
        {
            if (StringExtensions.IsNotNullOrEmpty(value))
            {
                // Backslash separates the values of a multi-valued DICOM element, e.g. "0.5\0.5".
                string[] keys = value.Split('\\');
                if (keys.Length == 2)
                {
                    double? key1 = keys[0].ParseDicomDecimalString();
                    double? key2 = keys[1].ParseDicomDecimalString();
                    // Both parts must parse and neither may be AlmostEqual to zero, so "0.5\0.5"
                    // yields {0.5, 0.5} but "0\0.5" yields null.
                    if (key1 is not null && key2 is not null &&
                        !FloatingPointExtensions.AlmostEqual((double)key1, 0d) &&
                        !FloatingPointExtensions.AlmostEqual((double)key2, 0d))
                    {
                        return new[] { (double)key1, (double)key2 };
                    }
                }
            }
            // Empty input, a count other than two (such as "1\2\3"), or a rejected part all reach
            // this null.
            return null;
        }
    }
}
