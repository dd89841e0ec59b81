/*
 * Extracts patient name, birth date and creation time from TIFF tags. Values come first from
 * standard tags such as DocumentName and DateTime, and the device plugin data read through
 * ConvertTools fills only what those left null. GetPatientInfo runs both passes in that order and
 * returns null unless a last name was found. Dates are accepted only in the fixed formats each
 * method parses.
 */
namespace Evvovik.MediaImExport.FileImport
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Tools.MediaFileIO;
    using VelnoLin.Tools.MediaFileIO.Tiff;
    using Evvovik.MediaStorage;

    public class TiffDataHelpers
    {
        /// <summary>
        /// Gets the patient info.
        /// </summary>
        /// <param name="tiffTags">The tiff tags. This is the result of a call to <see cref="FreeImageReader.GetTiffTags" />.</param>
        /// <returns>The <see cref="PatientImportInfo"/> if the required tags exist. Otherwise <c>null</c>.</returns>
        public static PatientImportInfo? GetPatientInfo(List<FreeImageTiffTag> tiffTags)
        {
            string? firstName = null;
            string? lastName = null;
            DateTime? birthdate = null;

            // Get patient info from tag
            FillPatientFromTag(tiffTags, ref firstName, ref lastName, ref birthdate);

            // Try get additional patient info from plugin data
            FillPatientFromPluginData(tiffTags, ref firstName, ref lastName, ref birthdate);

            // Check little info we have
            if (string.IsNullOrEmpty(lastName))
            {
                return null;
            }

            return new PatientImportInfo(firstName, lastName, birthdate);
        }

        /// <summary>
        /// Tries to read and fill patient properties contained within the <see cref="FreeImageTiffTag"/> properties.
        /// </summary>
        public static void FillPatientFromTag(List<FreeImageTiffTag> tiffTags, ref string? firstName, ref string? lastName, ref DateTime? birthdate)
        {
            string? tagResult = FreeImageReader.GetTiffTagAsString(tiffTags, "DocumentName");
            // A missing tag gives an empty array, which matches no case below and leaves every
            // value unchanged.
            var splits = tagResult?.Split('@') ?? new string[0];

            // "Last@First" gives two parts and "Last@First@yyyy:MM:dd" three; any other count
            // leaves the values unchanged.
            switch (splits.Length)
            {
                case 2:
                    // Blank parts keep the previous value, here null, so the plugin data can still
                    // supply it.
                    if (!string.IsNullOrWhiteSpace(splits[0]))
                    {
                        lastName = splits[0];
                    }

                    if (!string.IsNullOrWhiteSpace(splits[1]))
                    {
                        firstName = splits[1];
                    }

                    break;

                case 3:
                    if (!string.IsNullOrWhiteSpace(splits[0]))
                    {
                        lastName = splits[0];
                    }

                    if (!string.IsNullOrWhiteSpace(splits[1]))
                    {
                        firstName = splits[1];
                    }

                    // A date that fails the format or has year 1880 leaves birthdate unset.
                    if (DateTime.TryParseExact(splits[2], "yyyy:MM:dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var birthdateParsed) && birthdateParsed.Year != 1880)
                    {
                        birthdate = birthdateParsed;
                    }

                    break;
            }
        }

        public static void FillPatientFromPluginData(List<FreeImageTiffTag> tiffTags, ref string? firstName, ref string? lastName, ref DateTime? birthdate)
        {
            var properties = ConvertTools.GetNgProperties(tiffTags);
            var pluginData = new NgDevicePluginData(properties.NgDevicePluginData);
            var patient = pluginData.Patient;

            // Names left null by the tag, including blank tag parts, are read from the plugin's
            // patient entries.
            firstName = firstName ?? TryReadNonEmptyTag(patient, "firstname");
            lastName = lastName ?? TryReadNonEmptyTag(patient, "lastname");
            // The plugin birth date uses the "yyyy-MM-dd" form checked by TryBuildDateTime, not
            // the tag's colon form.
            birthdate = birthdate ?? TryBuildDateTime(TryReadNonEmptyTag(patient, "birthdate"));
        }

        public static DateTime? GetCreationDateFromTag(List<FreeImageTiffTag> tiffTags)
        {
            var value = FreeImageReader.GetTiffTagAsString(tiffTags, "DateTime");
            // The standard TIFF date form uses colons in the date part; any other layout returns
            // null.
            if (value != null && DateTime.TryParseExact(value, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
            {
                return dateTime;
            }

            return null;
        }

        public static DateTime? GetCreationDateFromPluginData(List<FreeImageTiffTag> tiffTags)
        {
            var properties = ConvertTools.GetNgProperties(tiffTags);
            var pluginData = new NgDevicePluginData(properties.NgDevicePluginData);
            var imageMetadata = pluginData.Image;
            // The plugin's take time is parsed with the same date-only rules, so it carries no
            // time of day.
            var value = TryReadNonEmptyTag(imageMetadata, "taketime");
            return TryBuildDateTime(value);
        }

        private static string? TryReadNonEmptyTag(IDictionary<string, string> metaData, string tagName)
        {
            // Checked first so a missing key returns null instead of throwing on the indexer.
            if (!metaData.ContainsKey(tagName))
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(metaData[tagName]))
            {
                return metaData[tagName];
            }

            return null;
        }

        /// <summary>
        /// Accepts only "yyyy-MM-dd" with exactly 4-2-2 digits, for example "1985-03-07"; a year
        /// must lie after 1900 and no later than the current year.
        /// </summary>
        private static DateTime? TryBuildDateTime(string? serializedDate)
        {
            // Null input stays null here and returns early.
            string[]? dateParts = serializedDate?.Split('-');
            if (dateParts == null)
            {
                return null;
            }

            if (dateParts.Length == 3 && dateParts[0].Length == 4 && dateParts[1].Length == 2 && dateParts[2].Length == 2)
            {
                if (int.TryParse(dateParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int year) && int.TryParse(dateParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int month) &&
                    int.TryParse(dateParts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int day))
                {
                    // The day is checked against the length of its month, so "2001-02-30" yields null.
                    if (year > 1900 && year <= DateTime.Now.Year && month > 0 && month <= 12 && day > 0 && day <= DateTime.DaysInMonth(year, month))
                    {
                        return new DateTime(year, month, day);
                    }
                }
            }

            return null;
        }
    }
}
