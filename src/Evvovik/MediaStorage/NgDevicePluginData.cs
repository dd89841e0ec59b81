using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.DataFilter;

namespace Evvovik.MediaStorage
{

    /// <summary>
    /// NGDevPiData Klasse
    /// </summary>
    public class NgDevicePluginData
    {

        /// <summary>
        /// NGDevPiData
        /// </summary>
        public IDictionary<string, string> NGDevPiData { get; private set; }

        /// <summary>
        /// Patient
        /// </summary>
        public IDictionary<string, string> Patient { get; private set; }

        /// <summary>
        /// Bild
        /// </summary>
        public IDictionary<string, string> Image { get; private set; }

        /// <summary>
        /// Astra Filter
        /// </summary>
        public string AstraFilterState { get; private set; }

        /// <summary>
        /// Loads XML into properties
        /// </summary>
        public NgDevicePluginData(string ngDevicePluginDataXml)
        {
            var ngDevicePluginDataDoc = XDocumentUtil.SaveParse(ngDevicePluginDataXml);
            // Only ITEM elements with a name attribute are kept. Two ITEMs with the same name make
            // ToDictionary throw ArgumentException, so the whole constructor fails rather than
            // picking one.
            NGDevPiData = ngDevicePluginDataDoc.Elements("NGDEVPIDATA")
                .Elements("ITEMS").Elements("ITEM")
                .Where(it => it.Attribute("name") != null)
                .ToDictionary(key => key.Attribute("name").Value, value => value.Value);

            var devicePlugin = ngDevicePluginDataDoc.SaveElement("DEVICEPLUGIN");
            var imageDescription = devicePlugin.SaveElement("IMAGEDESCRIPTION");
            // Keys are the attribute names exactly as written. XML forbids duplicate attributes on
            // one element, so this ToDictionary cannot collide the way the ITEM one can.
            Patient = imageDescription.SaveElement("PATIENT").Attributes()
                .ToDictionary(key => key.Name.ToString(), value => value.Value);

            Image = imageDescription.SaveElement("IMAGE").Attributes()
                .ToDictionary(key => key.Name.ToString(), value => value.Value);

            // Whatever FILTER value is found under DEVICEPLUGIN/ASTRA becomes the filter state.
            // GetDataFilter treats a non-null value as an Astra device.
            AstraFilterState = devicePlugin.Elements("ASTRA").Elements("FILTER")
                .Select(it => it.Value)
                .SaveSingleOrGivenDefault();
        }

        /// <summary>
        /// Provide Data Filter
        /// </summary>
        /// <returns>DataFilter or NULL</returns>
        public IFilterHandle GetDataFilter()
        {
            // The Astra check runs first, so an Astra filter state wins even when the ITEM values
            // also name the XIOS XG plugin.
            if (AstraFilterState != null)
            {
                return new DirectDentalDataFilterHandle(DirectDentalFilterPluginDefines.DirectDentalFilterHandleName,
                                                        AstraFilterState, XGPluginGuids.ASTRA);
            }

            // Format "B" plus ToUpper gives the braced upper-case form
            // "{2F810ED9-5723-4BF8-B9E6-B51BE7263F50}". Contains compares ordinally, so a value
            // without braces or in lower case does not match.
            if (NGDevPiData.Values.Contains(XGPluginGuids.XIOS_XG.ToString("B").ToUpper()))
            {
                // No per-device state is passed on here, only the XG filter plugin GUID with an
                // empty state.
                return  new DirectDentalDataFilterHandle(DirectDentalFilterPluginDefines.DirectDentalFilterHandleName,
                                                         string.Empty, XGPluginGuids.XIOS_XG_FILTER);
            }

            return null;
        }

        /// <summary>
        /// Parse acquisition date time.
        /// </summary>
        public DateTime? ParseAcquisitionDateTime()
        {
            // Both keys must be present, matched case-sensitively. Missing either one gives null
            // rather than a partial date or time.
            if (!Image.ContainsKey("takedate") || !Image.ContainsKey("taketime"))
            {
                return null;
            }

            var taketime = Image["taketime"];
            var takedate = Image["takedate"];
            DateTime aqDateTime;
            
            // The format must match exactly, a date plus a time with seconds and a single space
            // between them. Any other shape, such as a time without seconds, yields null instead
            // of throwing.
            if (!DateTime.TryParseExact(takedate + " " + taketime, "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out aqDateTime))
            {
                return null;
            }

            return aqDateTime;
        }

        /// <summary>
        /// Get the image section of the NGDevicePluginData
        /// XML section as dictionary
        /// </summary>
        /// <returns>Tiff data dictionary</returns>
        public Dictionary<string, string> GetDicomTagData()
        {
            // Key mapping has to run before the conversion, because ConvertCurrentAndVoltage only
            // looks up the mapped names "KVP" and "XRayTubeCurrent". If two raw keys map to the
            // same name, for example both "kv" and "KVP", ToDictionary throws.
            return ConvertCurrentAndVoltage(Image.ToDictionary(key => MapNgDevicePluginDataImageTagAbbreviations(key.Key), value => value.Value));
        }

        /// <summary>
        /// Maps the abbreviations used within the NGDevicePluginData image in one or two letter form
        /// to a more descriptive form.
        /// </summary>
        private static string MapNgDevicePluginDataImageTagAbbreviations(string abbr)
        {
            // Matching is case-sensitive. "kv" and "ma" are renamed, while "kV" and "mA" belong to
            // the rejected short forms and throw InvalidDataException. Any other key passes
            // through unchanged.
            switch (abbr)
            {
                case "xrayduration":
                    return "ExposureTime";
                case "ma":
                    return "XRayTubeCurrent";
                case "kv":
                    return "KVP";
                case "tripodposition":
                    return "TripodPosition";
                case "doseareaproduct":
                    return "InternalImageAreaDoseProduct";
                case "programid":
                    return "ProgramId";
                case "TXRay":
                case "mA":
                case "kV":
                case "SH":
                case "SW":
                case "SS":
                case "Pg":
                case "St":
                case "OF":
                case "UF":
                case "Vm":
                case "Ca":
                case "S":
                case "E":
                case "C":
                case "X":
                case "J":
                case "A":
                case "Q":
                case "O":
                case "L":
                case "M":
                case "Z":
                case "W":
                case "Aj":
                    throw new InvalidDataException("Using NgDevicePluginData image tag mappings for Xray string! Report this error to jdoe immediately!");
                default:
                    return abbr;
            }
        }

        /// <summary>
        /// Converts the voltage and the current from reference, given in NGDevicePluginData
        /// to voltage and current values.
        /// </summary>
        private static Dictionary<string, string> ConvertCurrentAndVoltage(Dictionary<string, string> tiffData)
        {
            if (tiffData == null)
            {
                return null;
            }

            if (tiffData.ContainsKey("KVP"))
            {
                // The voltage is stored in hundredths, so "7000" becomes "70.00". The output uses
                // the current culture, so the separator may be a comma. If parsing fails, the raw
                // string is kept.
                var parsedKvp = GetParsedDoubleValue(tiffData["KVP"]);
                tiffData["KVP"] = parsedKvp ?? tiffData["KVP"];
            }

            if (tiffData.ContainsKey("XRayTubeCurrent"))
            {
                // The current is also stored in hundredths, so "700" becomes "7.00". Only plain
                // integers parse; a value such as "7.5" stays as it is.
                var parsedCurrent = GetParsedIntValue(tiffData["XRayTubeCurrent"]);
                tiffData["XRayTubeCurrent"] = parsedCurrent ?? tiffData["XRayTubeCurrent"];
            }

            return tiffData;
        }

        /// <summary>
        /// Returns the parsed integer value of the given string, or null if the parsing fails.
        /// </summary>
        private static string GetParsedIntValue(string valueToParse)
        {
            int parsedValue;
            if (int.TryParse(valueToParse, out parsedValue))
            {
                // & convert the parsed int value with hundred as reference for the
                // target value
                var convertedValue = parsedValue / 100.0;
                // The two-decimal formatting uses the current culture, so the decimal separator
                // depends on the thread's locale.
                return $"{convertedValue:0.00}";
            }
            return null;
        }

        /// <summary>
        /// Returns the parsed double value of the given string, or null if the parsing fails.
        /// </summary>
        private static string GetParsedDoubleValue(string valueToParse)
        {
            double parsedValue;
            // & invariant culture here, as we swap to more locale depending members later and seek
            // for a fixed floating point notation independent from locale
            if (double.TryParse(valueToParse, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out parsedValue))
            {
                // & convert the parsed double value with hundred as reference for the
                // target value
                parsedValue /= 100;
                return $"{parsedValue:0.00}";
            }
            return null;
        }
    }
}
