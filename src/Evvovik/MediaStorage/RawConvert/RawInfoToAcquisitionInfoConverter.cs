/*
 * Shared conversion helpers that turn raw acquisition metadata into the parts of an
 * AcquisitionInfo. They produce spatial reference points from a LibParams element, filter and dose
 * data from the private NG tags, orientation markers, an auto-correction model decoded from a
 * compact token string, and a media-frame configuration read from post-processing XML. Each helper
 * meets missing or malformed numbers by returning null, an empty model or a default value rather
 * than throwing, so a partially filled source still gives a usable result. All members are static
 * and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.Tools;
using System.Windows.Media.Media3D;
// ReSharper disable PossiblyMistakenUseOfParamsMethod

namespace Evvovik.MediaStorage.RawConvert
{
    public static class RawInfoToAcquisitionInfoConverter
    {
        internal static SpatialInformation BuildSpatialInformationFromLibParams(XContainer libParams)
        {
            // Each point is set only when all three coordinate elements exist and parse. A single
            // missing axis leaves that point null while the other points are still filled.
            Vector3D? isoCenter = TryGetVector3D(libParams, "RotationCenterX", "RotationCenterY", "RotationCenterZ");
            Vector3D? origin = TryGetVector3D(libParams, "CenterX", "CenterY", "CenterZ");
            Vector3D? incisalPoint = TryGetVector3D(libParams, "IncisalPointX", "IncisalPointY", "IncisalPointZ");

            return new SpatialInformation()
            {
                IncisalPoint = incisalPoint,
                RotationCenter = isoCenter,
                Origin = origin
            };
        }

        private static Vector3D? TryGetVector3D(XContainer libParams, string keyX, string keyY, string keyZ)
        {
            double? x = TryGetDouble(libParams, keyX);
            double? y = TryGetDouble(libParams, keyY);
            double? z = TryGetDouble(libParams, keyZ);

            Vector3D? result = null;
            if (x.HasValue && y.HasValue && z.HasValue)
            {
                result = new Vector3D(x.Value, y.Value, z.Value);
            }

            return result;
        }

        private static double? TryGetDouble(XContainer allAttributes, string name)
        {
            // Only direct child elements are searched. NumberStyles.Float with the invariant
            // format accepts '12.5' and '-3e2' but rejects '1,5' and any thousands separators.
            XElement selectedElem = allAttributes.Element(name);

            double parsedValue;
            if (selectedElem != null && double.TryParse(selectedElem.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out parsedValue))
                return parsedValue;

            return null;
        }

        internal static IFilterHandle ProcessEvvovikPrivateTag(GeneralAcquisitionInfo generalAcquisitionInfo,
            string ngDevicePluginData, string ngDoseValues)
        {
            var ngDevicePluginDataObject = ngDevicePluginData.ToNgDevicePluginDataObject();
            IFilterHandle ngSettingsFilterHandle = ngDevicePluginDataObject.GetDataFilter();

            // The acquisition time from the plugin data is only a fallback, used when the TIFF
            // tags gave none.
            if (generalAcquisitionInfo.AcquisitionDateTime == null)
            {
                var acquisitionDateTime = ngDevicePluginDataObject.ParseAcquisitionDateTime();
                if (acquisitionDateTime != null)
                    generalAcquisitionInfo.AcquisitionDateTime = acquisitionDateTime.Value;
            }

            generalAcquisitionInfo.SetOrAddValues(ngDevicePluginDataObject.GetDicomTagData());

            // The dose area product is assigned only when a value is found; a value that fails to
            // parse is stored as null.
            string dapValue = ngDoseValues.TryGetDap();
            if (dapValue != null)
                generalAcquisitionInfo.ImageAreaDoseProduct = GetParsedDoubleValue(dapValue);

            return ngSettingsFilterHandle;
        }

        private static double? GetParsedDoubleValue(string valueToParse)
        {
            double result;
            // Commas are turned into points, so '12,5' becomes 12.5. AllowDecimalPoint alone
            // rejects a sign or surrounding spaces, and '1.234,5' becomes '1.234.5' and fails,
            // giving null.
            if (double.TryParse(valueToParse.Replace(',', '.'), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result))
                return result;

            return null;
        }

        internal static IEnumerable<IOrientationMarker> ParseOrientationMarkers(ushort? imageWidth, string regio, string type, IDictionary<string, string> xrayParamsArray, XGSoftwareString xgSoftwareString)
        {
            // Markers are flagged as burned in only when the software string's Label is exactly
            // '1'.
            bool isBurnedIn = (xgSoftwareString.Label == "1");

            // Explicit LRMarking values win: a value of 'R,L' gives two markers, R and L, and no
            // program-based lookup happens.
            List<OrientationMarker> markers = xrayParamsArray.Where(it => it.Key=="LRMarking").SelectMany(it => it.Value.Split(',').Select(om => new OrientationMarker(om, isBurnedIn)).ToList()).ToList();
            if (markers.Any())
                return markers;

            int programId = -1;
            int tempresult;
            // Masking with 4095 keeps the low 12 bits, so 4097 becomes 1. A missing or non-numeric
            // ProgramId leaves -1 for the parser.
            if (xrayParamsArray.ContainsKey("ProgramId") && Int32.TryParse(xrayParamsArray["ProgramId"], out tempresult))
                programId = (tempresult & 4095); //clear orientation information for virtual plane

            return OrientationMarkerParser.Parse(programId, imageWidth, regio, type, isBurnedIn);
        }

        internal static AutoCorrModel ParseAutoCorr(string encoded)
        {
            // Null or empty input yields a default model, and so does any token list whose first
            // token is not 'V,1'. An all-space string has no tokens and yields a version-1 model
            // with every field null.
            if (String.IsNullOrEmpty(encoded))
                return new AutoCorrModel();

            int[] noce = null;
            string xa = null;
            string ta = null;
            string la = null;
            double? ca = null;
            string ka = null;

            var parts = encoded.Split(new[]{" "}, StringSplitOptions.RemoveEmptyEntries);
            if ((parts.Length != 0) && (parts[0] != "V,1"))
                return new AutoCorrModel();
            
            // Tokens of two characters or fewer are skipped. The first character selects the field
            // and the second, normally a comma, is dropped, so 'C,250' has type C and value '250'.
            // A repeated type overwrites the earlier value.
            foreach (string autoCorrParameterString in parts.Where(it => it.Length > 2))
            {
                string parameterType = autoCorrParameterString.Substring(0, 1);
                string afterComma = autoCorrParameterString.Substring(2);

                switch (parameterType)
                {
                    case "N":
                        var split = afterComma.Split(',');
                        if (split.Length != 2)
                            break;
                        // The array is created before parsing, so 'N,3,x' leaves noce as {0,0}
                        // rather than null, while 'N,3,4' gives {3,4}. A value without exactly one
                        // comma leaves noce unchanged.
                        noce = new int[2];
                        int part1;
                        int part2;
                        if (!Int32.TryParse(split[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out part1) ||
                            !Int32.TryParse(split[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out part2))
                            break;
                        noce[0] = part1;
                        noce[1] = part2;
                        break;
                    case "X": xa = afterComma; break;
                    case "L": la = afterComma; break;
                    case "T": ta = afterComma; break;
                    case "C":
                        //clipping extent in milli units 0.001 - 1.0
                        int clipping;
                        if (!Int32.TryParse(afterComma, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out clipping))
                            break;
                        // Converts thousandths to a fraction: 'C,250' gives 0.25.
                        ca = ((double) clipping)/1000;
                        break;
                    case "K": ka = afterComma; break;
                    // ReSharper disable once RedundantCaseLabel
                    case "V": // do nothing
                    default: break;
                }
            }

            return new AutoCorrModel(1, noce, xa, ta, la, ca, ka);
        }

        internal static IMediaFrameConfiguration ExtractMediaFrameConfiguration(this string ngPostProcessingXml, bool applyFilter = true, double? brightness = null, double? contrast = null, ushort[] lUT = null)
        {
            //NGPostProcessing contains data
            XElement[] autoPostElement = ngPostProcessingXml.SaveParse().Elements("SIRONAAUTOPOST").ToArray();

            // Post-processing counts as present whenever at least one auto-post element exists,
            // even if it lacks the INI data needed for filters.
            bool isPostProcessed = autoPostElement.Any();

            XElement[] layout = autoPostElement.Elements("INI").ToArray();

            // Exactly one INI element is required; otherwise no filters are built and brightness
            // and contrast pass through as supplied.
            if (layout.Length == 1) //INI Info to extract LUT & Filter
            {
                XElement ini = layout[0];

                // A caller-supplied brightness is kept. The stored value is read only when
                // brightness is null and exactly one BRIGHTNESS element exists anywhere under the
                // auto-post elements.
                if (brightness == null)
                {
                    XElement[] lutBrightness = autoPostElement.Descendants("BRIGHTNESS").ToArray();
                    if (lutBrightness.Length == 1)
                    {
                        int parsedValue;
                        // Maps the stored range onto roughly [-1, 1]: -253 gives -1, 0 gives about
                        // -0.004, and 253 gives about 0.992.
                        if (Int32.TryParse(lutBrightness[0].Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out parsedValue))
                        {
                            //parsedValue [-253...253]
                            brightness = ((parsedValue + 253.0)/508.0*2.0 - 1);
                        }
                    }
                }

                if (contrast == null)
                {
                    XElement[] lutContrast = autoPostElement.Descendants("CONTRAST").ToArray();
                    if (lutContrast.Length == 1)
                    {
                        int parsedValue;
                        // Contrast uses the same mapping over [-126, 126]: -126 gives -1, 0 gives
                        // about -0.004, and 126 gives about 0.992.
                        if (Int32.TryParse(lutContrast[0].Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out parsedValue))
                        {
                            //parsedValue [-126...126]
                            contrast = ((parsedValue + 126.0)/253.0*2 - 1);

                        }
                    }
                }

                // Up to three filter slots are read. Unknown codes and empty slots are dropped,
                // and a code repeated in two slots produces two handles.
                string[] filterNames = new[]
                {
                    GetFilterClass(ini, "FILTERCLASS"),
                    GetFilterClass(ini, "FILTERCLASS1"),
                    GetFilterClass(ini, "FILTERCLASS2")
                }.Where(filterName => !string.IsNullOrEmpty(filterName)).ToArray();

                var wwe = new int[0];
                XElement wweElm = ini.Element("WWE");
                if (wweElm != null)
                {
                    var wwes = wweElm.Value.Split(',');
                    // The array keeps one entry per comma-separated part, and parts that fail to
                    // parse stay 0. So 'a,2,3' gives {0,2,3}, which still counts toward the length
                    // that BuildFilterHandles checks.
                    wwe = new int[wwes.Length];
                    for (int i = 0; i < wwes.Length; i++)
                    {
                        int parsedValue;
                        if (Int32.TryParse(wwes[i], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out parsedValue))
                            wwe[i] = parsedValue;
                    }
                }

                IEnumerable<IFilterHandle> filterHandles = BuildFilterHandles(filterNames, wwe);


                // With applyFilter false, the filters are discarded, but brightness, contrast and
                // the post-processed flag still come from the XML.
                return new MediaFrameConfiguration(applyFilter ? filterHandles : null, lUT, brightness, contrast, isPostProcessed);
            }

            return new MediaFrameConfiguration((IEnumerable<IFilterHandle>) null, lUT, brightness,
                contrast, isPostProcessed);
        }

        private static IEnumerable<IFilterHandle> BuildFilterHandles(IEnumerable<string> activeFilterNames, IList<int> wwe)
        {
            var dto = new List<IFilterHandle>();

            foreach (var activeFilterName in activeFilterNames)
            {
                // The unsharp filter needs exactly five WWE values as its parameters and is left
                // out with any other count; CLAHE and median filters take no parameters.
                if (activeFilterName == "UnsharpFilter" && wwe.Count == 5)
                {
                    var parameter = new UnsharpFilterParameters(wwe[0], wwe[1], wwe[2], wwe[3], wwe[4]);
                    dto.Add(parameter);
                }
                else if (activeFilterName == "CLAHEFilter")
                    dto.Add(new ClaHeFilterParameters());
                else if (activeFilterName == "MedianFilter")
                    dto.Add(new MedianFilterParameters());
            }

            return dto;
        }

        private static string GetFilterClass(XContainer elem, string name)
        {
            var xelem = elem.Element(name);
            if (xelem == null) return null;

            // Codes 1, 2 and 3 select CLAHE, unsharp and median. Any other value gives null, as a
            // missing element does, so that slot is dropped.
            switch (xelem.Value)
            {
                case "1": return "CLAHEFilter";
                case "2": return "UnsharpFilter";
                case "3": return "MedianFilter";
            }

            return null;
        }
    }
}
