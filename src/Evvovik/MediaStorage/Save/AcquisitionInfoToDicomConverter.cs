/*
 * Turns the acquisition metadata attached to a volume or raster image model into a DICOM header,
 * returned as a DicomRawInfo byte buffer. Each entry point returns an existing DicomRawInfo
 * unchanged. Otherwise it branches on the concrete raw-info type, collects X-ray tag values into a
 * dictionary and fills device and referral fields through SetDicomData. For raster images it also
 * writes a private XML dump describing the image, its display settings and its findings. Find,
 * GetDicomTags and AllTags pull values out of the raw data and merge tag dictionaries, while
 * BuildImageXmlString and its helpers produce the XML; every call creates and disposes its own
 * DicomWriter, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.Save
{
    /// <summary>
    /// Extension methods called on the model itself, as in volumeModel.ConvertToDicomRawInfo() from
    /// DicomMultiFrameSaver.
    /// </summary>
    internal static class AcquisitionInfoToDicomConverter
    {
        /// <summary>
        /// Returns a header tagged DHT_VOLUME. A raw info that is neither AcquisitionInfoS42 nor
        /// AcquisitionRawInfo, null included, leaves allTags empty and skips SetDicomData, so only
        /// the standard modules built from the model are written.
        /// </summary>
        internal static DicomRawInfo ConvertToDicomRawInfo(this IVolumeModel model)
        {
            var rawInfo = model.GetAcquisitionRawInfo();
            // An existing DICOM header is passed through without being rebuilt, so nothing from
            // the order is merged into it.
            if (rawInfo is DicomRawInfo)
                return rawInfo as DicomRawInfo;

            // fetch refering doctor from order
            var order = model.TryGetOrderFromTree();
            // Empty when there is no order or the order has no indicating doctor; this name
            // becomes the referring physician.
            string indicatingDoctorOrder = order != null && order.IndicatingDoctor!= null ? order.IndicatingDoctor.FullName : string.Empty;
            using (var dicomWriter = new DicomWriter())
            {
                var allTags = new Dictionary<string, string>();
                // AcquisitionInfoS42 is tested before AcquisitionRawInfo, so an instance matching
                // both types takes this branch.
                if (rawInfo is AcquisitionInfoS42)
                {
                    var acquisitionInfoS42 = rawInfo as AcquisitionInfoS42;
                    allTags = GetDicomTags(acquisitionInfoS42);
                    // The software version is the acquisition driver and the manufacturer is a
                    // fixed string; the institution stays empty, and region and take type are
                    // joined with no separator into the derivation description.
                    SetDicomData(dicomWriter, acquisitionInfoS42.AcquisitionDriver, "Evvovik", acquisitionInfoS42.Hardware, string.Empty, acquisitionInfoS42.Region + acquisitionInfoS42.TakeType, indicatingDoctorOrder);
                }
                else if (rawInfo is AcquisitionRawInfo)
                {
                    var acquisitionRawInfo = rawInfo as AcquisitionRawInfo;
                    allTags = GetDicomTags(acquisitionRawInfo);

                    // The raw SW entry is parsed by XGSoftwareString, and only its computed
                    // version goes into DICOM.
                    var swInfo = new XGSoftwareString(Find(acquisitionRawInfo, "SW"));
                    SetDicomData(dicomWriter, swInfo.ComputedSoftwareVersion(), Find(acquisitionRawInfo, "Make"), Find(acquisitionRawInfo, "HW"), Find(acquisitionRawInfo, "Site"), Find(acquisitionRawInfo, "Regio") + Find(acquisitionRawInfo, "Type"), indicatingDoctorOrder);
                }

                DicomModuleWriterUtils.SetXRayAcquisitionModuleAttributes(dicomWriter, allTags, false, true);

                DicomModuleWriterVolume.CreateStandardDicomModules(dicomWriter, model, allTags);
                // The writer is serialised to bytes inside the using block, before it is disposed.
                return new DicomRawInfo(dicomWriter.SaveToStream().ToArray(), DicomHeaderType.DHT_VOLUME);
            }
        }

        /// <summary>
        /// Raster-image counterpart of the volume overload, returning a DHT_RASTERIMAGE header; it
        /// also handles TIFF raw info and, except in the S42 case, stores a private image XML dump
        /// that includes the given findings.
        /// </summary>
        internal static DicomRawInfo ConvertToDicomRawInfo(this IRasterImageModel model, IList<IFindingModel> findings)
        {
            var rawInfo = model.GetAcquisitionRawInfo();
            if (rawInfo is DicomRawInfo)
                return rawInfo as DicomRawInfo;

            // fetch refering doctor from order
            var order = model.TryGetOrderFromTree();
            string indicatingDoctorOrder = order != null && order.IndicatingDoctor != null ? order.IndicatingDoctor.FullName : string.Empty;

            using (var dicomWriter = new DicomWriter())
            {
                var allTags = new Dictionary<string, string>();
                if (rawInfo is AcquisitionInfoS42)
                {
                    var acquisitionInfoS42 = rawInfo as AcquisitionInfoS42;
                    allTags = GetDicomTags(acquisitionInfoS42);
                    SetDicomData(dicomWriter, acquisitionInfoS42.AcquisitionDriver, "Evvovik", acquisitionInfoS42.Hardware,string.Empty, acquisitionInfoS42.Region + acquisitionInfoS42.TakeType, indicatingDoctorOrder);
                }
                else if (rawInfo is EvvovikTiffRawInfo)
                {
                    var evvovikTiffRawInfo = rawInfo as EvvovikTiffRawInfo;

                    // The NG properties come from the TIFF tags while the X-ray parameters come
                    // from the supplemental block; both feed AllTags.
                    var ngProperties = ConvertTools.GetNgProperties(evvovikTiffRawInfo.TiffTags);

                    var xrayParams = CommonLoadSaveTools.GetXRayParams(evvovikTiffRawInfo.EvvovikSupplemental);

                    var ngDevicePluginData = ngProperties.NgDevicePluginData.ToNgDevicePluginDataObject();
                    var dap = ngProperties.NgDoseValues.TryGetDap();

                    allTags = AllTags(xrayParams, ngDevicePluginData, dap);

                    // The supplemental fields are raw byte buffers and are turned into strings
                    // before they go into DICOM or XML.
                    var cleanXrayParams = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo.EvvovikSupplemental.SzXRayParam);
                    var cleanAutoCorr = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo.EvvovikSupplemental.SzAutoCorr);
                    var cleanTakeType = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo.EvvovikSupplemental.SzTakeType);

                    var sw = Find(evvovikTiffRawInfo, "Software");
                    var swInfo = new XGSoftwareString(sw);
                    var make = Find(evvovikTiffRawInfo, "Make");
                    var hw = Find(evvovikTiffRawInfo, "Model");
                    var site = Find(evvovikTiffRawInfo, "HostComputer");
                    // The Artist tag serves both as the XML title and, in SetDicomData below, as
                    // the referring physician; in this branch the order's doctor goes only into
                    // the XML as NGResponsible.
                    var title = Find(evvovikTiffRawInfo, "Artist");

                    SetDicomData(dicomWriter, swInfo.ComputedSoftwareVersion(), make, hw, site, cleanTakeType, title);

                    DateTime creationDate;
                    // TIFF DateTime values use colons in the date part; a value that does not
                    // match exactly yields an empty timestamp rather than a failure, and a valid
                    // one is rewritten in the sortable yyyy-MM-ddTHH:mm:ss form.
                    bool isValidDate = DateTime.TryParseExact(Find(evvovikTiffRawInfo, "DateTime"), "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out creationDate);

                    // ClassicTakeTypeHelper splits region and type back out of the combined take
                    // type for the XML, whereas DICOM received the combined string.
                    dicomWriter.SetPrivImageXmlDump(BuildImageXmlString(model.GetDefaultSourceInstance().RasterImage.Header, cleanXrayParams, cleanAutoCorr, ClassicTakeTypeHelper.GetRegio(cleanTakeType), ClassicTakeTypeHelper.GetType(cleanTakeType), isValidDate ? creationDate.ToString("s") : string.Empty, Find(evvovikTiffRawInfo, "PageName"), make, hw, sw, site, findings, indicatingDoctorOrder,  ngProperties.NgPostProcessing, ngProperties.NgDevicePluginData, ngProperties.NgTypeVerbose, ngProperties.NgDoseValues));
                }
                else if (rawInfo is AcquisitionRawInfo)
                {
                    var acquisitionRawInfo = rawInfo as AcquisitionRawInfo;

                    allTags = GetDicomTags(acquisitionRawInfo);

                    var software = Find(acquisitionRawInfo, "SW");
                    var swInfo = new XGSoftwareString(software);

                    var regio = Find(acquisitionRawInfo, "Regio");
                    var type = Find(acquisitionRawInfo, "Type");
                    var make = Find(acquisitionRawInfo, "Make");
                    var hw = Find(acquisitionRawInfo, "HW");
                    var site = Find(acquisitionRawInfo, "Site");

                    // As in the volume overload, the DICOM derivation description gets regio and
                    // type concatenated, while the XML below keeps them apart.
                    SetDicomData(dicomWriter, swInfo.ComputedSoftwareVersion(), make, hw, site, regio + type, indicatingDoctorOrder);

                    var xrayParams = Find(acquisitionRawInfo, "XRayParam");
                    var autoCorr = Find(acquisitionRawInfo, "AutoCorr");
                    var ngDevicePluginData = Find(acquisitionRawInfo, "NGDevicePluginData");
                    var ngDoseValues = Find(acquisitionRawInfo, "NGDoseValues");
                    var ngPostProcessing = Find(acquisitionRawInfo, "NGPostProcessing");
                    var ngTypeVerbose = Find(acquisitionRawInfo, "NGTypeVerbose");

                    // The timestamp comes from the model, not the raw data, in the same shape the
                    // TIFF branch produces; the title is empty and the site attribute is the local
                    // host name, not the Site entry used for DICOM.
                    var imageXmlDump = BuildImageXmlString(model.GetDefaultSourceInstance().RasterImage.Header, xrayParams, autoCorr, regio, type, model.CreationTimeStamp.ToString("yyyy-MM-ddTHH:mm:ss"),
                        string.Empty, make, hw, software, Dns.GetHostName(), findings, indicatingDoctorOrder,  ngPostProcessing, ngDevicePluginData, ngTypeVerbose, ngDoseValues);
                    dicomWriter.SetPrivImageXmlDump(imageXmlDump);
                }

                // Read after the branches so it is available whichever raw-info type was found.
                var rasterImageHeader = model.GetDefaultSourceInstance().RasterImage.Header;

                // The last flag depends only on whether the image is stored as Bgr24.
                DicomModuleWriterUtils.SetXRayAcquisitionModuleAttributes(dicomWriter, allTags, true, rasterImageHeader.Format != System.Windows.Media.PixelFormats.Bgr24);

                DicomModuleWriterRasterImage.CreateStandardDicomModules(dicomWriter, model);

                return new DicomRawInfo(dicomWriter.SaveToStream().ToArray(), DicomHeaderType.DHT_RASTERIMAGE);
            }
        }

        /// <summary>
        /// Maps the gathered strings onto DICOM fields; positioner and detector type are the same
        /// fixed values on every call.
        /// </summary>
        private static void SetDicomData(DicomWriter dicomWriter, string acquisitionDriver, string make, string hw, string site, string classicTakeType, string responsible)
        {
            dicomWriter.DicomRadiation.SoftwareVersions = acquisitionDriver;
            dicomWriter.DicomMediaInfo.DerivationDescription =  classicTakeType;
            dicomWriter.DicomMediaInfo.Manufacturer = make;
            dicomWriter.DicomMediaInfo.ManufacturerModelName = hw;
            dicomWriter.DicomMediaInfo.InstitutionName = site;
            dicomWriter.DicomMediaInfo.ReferringPhysiciansName = responsible;
            dicomWriter.DicomMediaInfo.PositionerType = "NONE";
            dicomWriter.DicomMediaInfo.DetectorType = "SCINTILLATOR";
        }

        /// <summary>
        /// Builds one IMAGE element: geometry from the header, free-text values cleaned of
        /// characters XML cannot hold, fixed values for view and display settings, PROPERTY
        /// children for the NG values and one DIAGNOSIS child per finding, returned as indented XML
        /// text.
        /// </summary>
        private static string BuildImageXmlString(RasterImageHeader header, string xrayparams, string autoCorr, string regio, string type, string dataTime, string title, string make, string hw, string sw, string site, IEnumerable<IFindingModel> findingList, string ngResponsible, string ngPostProcessing, string ngDevicePluginData, string ngTypeVerbose, string ngDoseValues)
        {
            int brightness;
            int contrast;
            GetBrightnessContrast(ngPostProcessing, out brightness, out contrast);

            // Pixel size is inverted and scaled by 1000, truncating to int: a size of 0.02 gives 1
            // / 0.02 * 1000 = 50000, which is pixels per metre when the size is in millimetres. A
            // missing size gives 0.
            var xPelsPerMeter = header.PhysicalPixelSizeX.HasValue ? (int)((1.0 / header.PhysicalPixelSizeX.Value) * 1000) : 0;
            var yPelsPerMeter = header.PhysicalPixelSizeY.HasValue ? (int)((1.0 / header.PhysicalPixelSizeY.Value) * 1000) : 0;

            var image = new XElement("IMAGE");
            // Each free-text value passes through RemoveInvalidXmlChars, which also turns null
            // into an empty string, since XAttribute rejects a null value.
            image.Add(new XAttribute("type", RemoveInvalidXmlChars(type)));
            image.Add(new XAttribute("regio", RemoveInvalidXmlChars(regio)));
            image.Add(new XAttribute("title", RemoveInvalidXmlChars(title)));
            image.Add(new XAttribute("x", "0"));
            image.Add(new XAttribute("y", "0"));
            image.Add(new XAttribute("width", header.PixelWidth.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("height", header.PixelHeight.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("vx", "0"));
            image.Add(new XAttribute("vy", "0"));
            // The view rectangle covers the whole image, using the same width and height as the
            // image itself.
            image.Add(new XAttribute("vWidth", header.PixelWidth.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("vHeight", header.PixelHeight.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("rot", "0"));
            image.Add(new XAttribute("ts", RemoveInvalidXmlChars(dataTime)));
            image.Add(new XAttribute("make", RemoveInvalidXmlChars(make)));
            image.Add(new XAttribute("hw", RemoveInvalidXmlChars(hw)));
            image.Add(new XAttribute("sw", RemoveInvalidXmlChars(sw)));
            image.Add(new XAttribute("site", RemoveInvalidXmlChars(site)));
            image.Add(new XAttribute("autcr", RemoveInvalidXmlChars(autoCorr)));
            image.Add(new XAttribute("xrayp", RemoveInvalidXmlChars(xrayparams)));
            image.Add(new XAttribute("brig", brightness.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("contr", contrast.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("cal", "0"));
            image.Add(new XAttribute("calfac", "0"));
            image.Add(new XAttribute("inv", "0"));
            image.Add(new XAttribute("flphrz", "0"));
            image.Add(new XAttribute("flpvrt", "0"));
            image.Add(new XAttribute("XPelsPerMeter", xPelsPerMeter.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("YPelsPerMeter", yPelsPerMeter.ToString(CultureInfo.InvariantCulture)));

            // Only null skips a property; an empty string still produces a PROPERTY element with
            // an empty value, which is what the AcquisitionRawInfo branch passes for missing
            // entries.
            AddElementIfValueNotNull(image, "NGResponsible", ngResponsible);
            AddElementIfValueNotNull(image, "NGDoseValues", ngDoseValues);
            AddElementIfValueNotNull(image, "NGPostProcessing", ngPostProcessing);
            AddElementIfValueNotNull(image, "NGDevicePluginData", ngDevicePluginData);
            AddElementIfValueNotNull(image, "NGTypeVerbose", ngTypeVerbose);
            
            // add findings
            foreach (var finding in findingList)
            {
                // Each finding gets a fixed 150 by 150 text box at the origin carrying its title.
                var addFinding = new XElement("APPEARANCE",
                        new XElement("TEXTBOX",
                            new XAttribute("visible", "True"),
                            new XAttribute("x", "0"),
                            new XAttribute("y", "0"),
                            new XAttribute("width", "150"),
                            new XAttribute("height", "150"),
                            new XAttribute("text", finding.Title)));
                // addFinding is passed as a string, so it becomes escaped text content of
                // DIAGNOSIS rather than a nested element.
                image.Add(new XElement("DIAGNOSIS",
                                    new XAttribute("x", "0"),
                                    new XAttribute("y", "0"),
                                    new XAttribute("width", "0"),
                                    new XAttribute("height", "0"),
                                    new XAttribute("anatomicRegions", finding.ClassicRegions.Serialize()),
                                    addFinding.ToString()));                
            }
            // SaveOptions.None keeps the indentation in the output text.
            return image.ToString(SaveOptions.None);
        }


        /// <summary>
        /// Null or empty input returns an empty string.
        /// </summary>
        private static string RemoveInvalidXmlChars(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            // Characters are tested one at a time, so a control character such as U+0001 is
            // dropped, and so are surrogate halves, which removes characters outside the Basic
            // Multilingual Plane.
            return new string(input.Where(ch => XmlConvert.IsXmlChar(ch)).ToArray());
        }

        /// <summary>
        /// Brightness defaults to 2 and contrast to 1; each is replaced only when exactly one
        /// top-level auto-post element exists and holds exactly one matching descendant that parses
        /// as an invariant-culture integer. For example, a lone BRIGHTNESS of 5 with no CONTRAST
        /// gives 5 and 1.
        /// </summary>
        private static void GetBrightnessContrast(string ngPostProcessing, out int brightness, out int contrast)
        {
            var elements = XDocumentUtil.SaveParse(ngPostProcessing).Elements("SIRONAAUTOPOST").ToArray();
            brightness = 2;
            contrast = 1;
            if (elements.Length == 1)
            {
                var evvovikAutoPostElement = elements[0];
                int value;
                var brightnessElements = evvovikAutoPostElement.Descendants("BRIGHTNESS").ToArray();
                if (brightnessElements.Length == 1 && int.TryParse(brightnessElements[0].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    brightness = value;
                }

                var contrastElements = evvovikAutoPostElement.Descendants("CONTRAST").ToArray();
                if (contrastElements.Length == 1 && int.TryParse(contrastElements[0].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                {
                    contrast = value;
                }
            }
        }

        private static void AddElementIfValueNotNull(XContainer image, string key, string value)
        {
            if (value != null)
            {
                value = RemoveInvalidXmlChars(value);
                image.Add(new XElement("PROPERTY", new XAttribute("name", key), new XAttribute("value", value)));
            }
        }

        /// <summary>
        /// Returns the value of the first TIFF tag with this key.
        /// </summary>
        private static string Find(EvvovikTiffRawInfo evvovikTiffRawInfo, string key)
        {
            return evvovikTiffRawInfo.TiffTags.Find(t => t.TagKey == key).TagValue;
        }

        /// <summary>
        /// Returns the value for the first matching key, or an empty string when the key is missing
        /// or its value is null. An empty IndicatingDoctor falls back to RadiologyTech; the
        /// recursion stops there because the key changes.
        /// </summary>
        private static string Find(AcquisitionRawInfo acquisitionRawInfo, string key)
        {
            var entry = acquisitionRawInfo.AcquisitionData.Find(ad => ad.Item1 == key);
            string value = entry != null ? entry.Item2 : string.Empty;
            if (string.IsNullOrEmpty(value) && key == "IndicatingDoctor")
            {
                value = Find(acquisitionRawInfo, "RadiologyTech");
            }
            return value ?? string.Empty;
        }

        /// <summary>
        /// Tags from the XRayParam string, merged through AllTags with those from the plugin data
        /// and with the DAP taken from the dose values.
        /// </summary>
        private static Dictionary<string, string> GetDicomTags(AcquisitionRawInfo acquisitionRawInfo)
        {
            var xrayString = Find(acquisitionRawInfo, "XRayParam");
            var ngDevicePluginData = Find(acquisitionRawInfo, "NGDevicePluginData").ToNgDevicePluginDataObject();
            var dap = Find(acquisitionRawInfo, "NGDoseValues").TryGetDap();
            return AllTags(xrayString, ngDevicePluginData, dap);
        }

        /// <summary>
        /// Only properties with a value are added, each as its ToString text; the five keys are
        /// distinct, so Dictionary.Add cannot collide.
        /// </summary>
        private static Dictionary<string, string> GetDicomTags(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var dicomTags = new Dictionary<string, string>();
            SetStringIfNotNull(dicomTags, "XRayTubeVoltage", acquisitionInfoS42.XRayTubeVoltage);
            SetStringIfNotNull(dicomTags, "XRayTubeCurrent", acquisitionInfoS42.XRayTubeCurrent);
            SetStringIfNotNull(dicomTags, "ExposureTime", acquisitionInfoS42.ExposureTime);
            SetStringIfNotNull(dicomTags, "ImageAreaDoseProduct", acquisitionInfoS42.ImageAreaDoseProduct);
            SetStringIfNotNull(dicomTags, "CameraSerial", acquisitionInfoS42.CameraSerial);
            return dicomTags;
        }

        private static void SetStringIfNotNull(IDictionary<string, string> dicomTags, string key, object value)
        {
            if (value != null)
            {
                dicomTags.Add(key, value.ToString());
            }
        }

        /// <summary>
        /// Merges three sources with precedence by order: X-ray parameter tags win over plugin tags
        /// with the same key, because Union keeps the first occurrence under KeyOnlyEquality, and
        /// the DAP is added only if neither source supplied ImageAreaDoseProduct. For example,
        /// ExposureTime in both keeps the X-ray value, while a CameraSerial found only in the
        /// plugin data is kept as well.
        /// </summary>
        private static Dictionary<string, string> AllTags(string xrayString, NgDevicePluginData ngDevicePluginData, string dap)
        {
            IDictionary<string, string> xrayParamDict = xrayString.GetDicomTagData();
            var pluginDataDict = ngDevicePluginData.GetDicomTagData();
            
            // Dropping duplicate keys in Union also keeps ToDictionary from throwing on a repeated
            // key.
            var allTags = xrayParamDict.Union(pluginDataDict, new KeyOnlyEquality<string>()).ToDictionary(key => key.Key, value => value.Value);
            if (dap != null && !allTags.ContainsKey("ImageAreaDoseProduct"))
                allTags.Add("ImageAreaDoseProduct", dap);
            return allTags;
        }

        /// <summary>
        /// Compares pairs by key only, using ordinal case-sensitive string equality; the hash uses
        /// the key alone, so it agrees with Equals.
        /// </summary>
        private class KeyOnlyEquality<TValue> : IEqualityComparer<KeyValuePair<string, TValue>>
        {
            public bool Equals(KeyValuePair<string, TValue> x, KeyValuePair<string, TValue> y) { return x.Key == y.Key; }

            public int GetHashCode(KeyValuePair<string, TValue> obj) { return obj.Key.GetHashCode(); }
        }
    }
}
