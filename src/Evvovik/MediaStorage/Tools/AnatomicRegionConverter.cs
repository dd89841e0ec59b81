/*
 * Extracts region codes from a DICOM header's primary anatomic structure sequence. The sequence
 * arrives as XML text and is parsed. Every sequence element named PrimaryAnatomicStructureSequence
 * contributes the code values of its items whose coding scheme designator is SNM3. Each code value
 * is then looked up in a fixed table. Codes outside the table are dropped and the rest are
 * returned sorted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;

namespace Evvovik.MediaStorage.Tools
{
    public class AnatomicRegionConverter
    {
        // ReSharper disable once UnusedMember.Global
        public static IList<string> GetClassicRegionsFromDicom(DicomReader dicomHeaderReader)
        {
            // XDocumentUtil.SaveParse parses the sequence's XML text; Descendants finds 'sequence'
            // elements at any depth, not only at the root.
            var psas = XDocumentUtil.SaveParse(dicomHeaderReader.DicomMediaInfo.PrimaryAnatomicStructureSequence)
                                    .Descendants("sequence");

            // Items that yield null (no SNM3 code), and codes outside the table, are filtered out
            // after mapping. Sorting is by string, which for these two-digit values matches
            // numeric order: '18', '11', '21' become '11', '18', '21'.
            var psaRegions =
                psas.SelectMany(TryGetSMN3AnatomicRegions)
                    .Select(TryTransformSNM3CodeValueToClassicRegion)
                    .Where(it => it != null)
                    .OrderBy(it => it)
                    .ToList();

            // Duplicates are kept. An empty result comes back as null rather than an empty list,
            // so callers must check for null.
            return psaRegions.Any() ? psaRegions : null;
        }

        /// <summary>
        /// A sequence with any other name attribute, or with none (the cast then gives null),
        /// contributes nothing. Otherwise every nested 'item' yields one entry, which may be null.
        /// </summary>
        private static IEnumerable<string> TryGetSMN3AnatomicRegions(XElement sequence)
        {
            if ((string) (sequence.Attribute("name")) == "PrimaryAnatomicStructureSequence")
                return sequence.Descendants("item").Select(TryGetSNM3Region);

            return Enumerable.Empty<string>();
        }

        private static string TryGetSNM3Region(XElement item)
        {
            // An item counts only when its (0008,0102) coding scheme designator element equals
            // SNM3; its non-empty (0008,0100) code value element is then returned. A missing value
            // element casts to null, as does an item from another scheme.
            if (item.XPathSelectElement("element[@tag='0008,0102' and . ='SNM3']") != null)
                return (string) (item.XPathSelectElement("element[@tag='0008,0100' and . !='']"));

            return null;
        }

        /// <summary>
        /// Maps one code value to a two-character region string by exact match. Null or unknown
        /// input hits no case and returns null; for example 'T-54210' gives '18', while 'T-99999'
        /// gives null.
        /// </summary>
        private static string TryTransformSNM3CodeValueToClassicRegion(string codeValue)
        {
            switch (codeValue)
            {
                case "T-54210":
                    return "18";
                case "T-54220":
                    return "17";
                case "T-54230":
                    return "16";
                case "T-54240":
                    return "15";
                case "T-54250":
                    return "14";
                case "T-54260":
                    return "13";
                case "T-54270":
                    return "12";
                case "T-54280":
                    return "11";
                case "T-54290":
                    return "21";
                case "T-54300":
                    return "22";
                case "T-54310":
                    return "23";
                case "T-54320":
                    return "24";
                case "T-54330":
                    return "25";
                case "T-54340":
                    return "26";
                case "T-54350":
                    return "27";
                case "T-54360":
                    return "28";
                case "T-54370":
                    return "38";
                case "T-54380":
                    return "37";
                case "T-54390":
                    return "36";
                case "T-54400":
                    return "35";
                case "T-54410":
                    return "34";
                case "T-54420":
                    return "33";
                case "T-54430":
                    return "32";
                case "T-54440":
                    return "31";
                case "T-54450":
                    return "41";
                case "T-54460":
                    return "42";
                case "T-54470":
                    return "43";
                case "T-54480":
                    return "44";
                case "T-54490":
                    return "45";
                case "T-54500":
                    return "46";
                case "T-54510":
                    return "47";
                case "T-54520":
                    return "48";
                case "T-54610":
                    return "51";
                case "T-54620":
                    return "52";
                case "T-54630":
                    return "53";
                case "T-54640":
                    return "54";
                case "T-54650":
                    return "55";
                case "T-54660":
                    return "61";
                case "T-54670":
                    return "62";
                case "T-54680":
                    return "63";
                case "T-54690":
                    return "64";
                case "T-54700":
                    return "65";
                    case "T-54760":
                        return "71";
                    case "T-54770":
                        return "72";
                    case "T-54780":
                        return "73";
                    case "T-54790":
                        return "74";
                    case "T-54800":
                        return "75";
                    case "T-54710":
                        return "81";
                    case "T-54720":
                        return "82";
                    case "T-54730":
                        return "83";
                    case "T-54740":
                        return "84";
                    case "T-54750":
                        return "85";
            }
            return null;
        }
    }
}
