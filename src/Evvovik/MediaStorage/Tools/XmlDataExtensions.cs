using System.Collections.Generic;
using VelnoLin.Tools.Xml;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Evvovik.MediaStorage.Tools
{
    static internal class XmlDataExtensions
    {
        public static NgDevicePluginData ToNgDevicePluginDataObject(this string ngDevicePluginDataXml)
        {
            return new NgDevicePluginData(ngDevicePluginDataXml);
        }

        /// <summary>
        /// Clean method to get the exposure area product in the given NG dose value xml
        /// </summary>
        /// <param name="ngDoseValuesXml">The NG dose values in xml format</param>
        /// <returns>The dose area product value or "null", if not presented in the xml</returns>
        public static string TryGetDap(this string ngDoseValuesXml)
        {
            // The tag is compared after removing whitespace and ignoring case, so "0018, 115e"
            // still matches.
            var dapList =
                XDocumentUtil.SaveParse(ngDoseValuesXml)
                    .Elements("DOSEVALUES")
                    .Elements("DOSEVALUE")
                    .Where(it => HasAttributeWithCleanContent(it, "tag", "0018,115E")) // Area dose product of current image alone
                    .ToArray();

            // if there is more / less than 1 dap detected, something unexpected happened!
            if (dapList.Length != 1)
                return null;

            return dapList[0].Value;
        }

        private static bool HasAttributeWithCleanContent(XElement element, string attributeName, string content)
        {
            return element.Attributes(attributeName).Any(it => string.Equals(Regex.Replace(it.Value, @"\s+", string.Empty), content, System.StringComparison.OrdinalIgnoreCase));
        }

        internal static IDictionary<string, string> GetDicomTagData(this string xrayparams)
        {
            if (string.IsNullOrWhiteSpace(xrayparams))
            {
                return new Dictionary<string, string>();
            }

            // The input is a list of "key,value" items separated by spaces. The value is split at
            // the first comma only, so it may itself contain commas.
            var splitParams = xrayparams.Split(new[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);

            // Items with no comma are dropped. ToDictionary throws if two keys map to the same
            // name, for example a repeated abbreviation.
            return splitParams.Select(param => param.Split(new[] { ',' }, 2)).Where(it => it.Length == 2).ToDictionary(key => TiffMappings.MapXRayParamAbbreviations(key[0]), value => value[1]);

        }
    }
};
