using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Evvovik.MediaStorage.RawInfo;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;

namespace Evvovik.MediaStorage.RawConvert
{
    /// <summary>
    /// Value Object containing Metadata of a media document
    /// </summary>
    public class DDImageMetadata
    {
        /// <summary>
        /// The make.
        /// </summary>
        public string Make { get; set; }

        /// <summary>
        /// The site.
        /// </summary>
        public string Site { get; set; }

        /// <summary>
        /// The hw.
        /// </summary>
        public string HW { get; set; }

        /// <summary>
        /// The sw.
        /// </summary>
        public string SW { get; set; }

        /// <summary>
        /// The x ray param.
        /// </summary>
        public string XRayParam { get; set; }

        /// <summary>
        /// The auto corr.
        /// </summary>
        public string AutoCorr { get; set; }

        /// <summary>
        /// The regio.
        /// </summary>
        public string Regio { get; set; }

        /// <summary>
        /// The type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The ng dose values.
        /// </summary>
        public string NGDoseValues { get; set; }

        /// <summary>
        /// The ng device plugin data.
        /// </summary>
        public string NGDevicePluginData { get; set; }

        /// <summary>
        /// The ng post processing.
        /// </summary>
        public string NGPostProcessing { get; set; }

        /// <summary>
        /// The ng type verbose.
        /// </summary>
        public string NGTypeVerbose { get; set; }

        /// <summary>
        /// The ng request reason.
        /// </summary>
        public string NGRequestReason { get; set; }

        /// <summary>
        /// The ng pregnant.
        /// </summary>
        public string NGPregnant { get; set; }

        /// <summary>
        /// The ng request id.
        /// </summary>
        public string NGRequestID { get; set; }

        /// <summary>
        /// The ng responsible.
        /// </summary>
        public string NGResponsible { get; set; }
    }

    /// <summary>
    /// Builds a flat metadata summary for classic export from whichever raw acquisition format a
    /// media document carries.
    /// </summary>
    public class DDImageMetadataConverter
    {
        /// <summary>
        /// Creates a lightweight objekt from the releavant MediaDocument metadata.
        /// </summary>
        /// <param name="mediaBaseModel">Read only document metadata.</param>
        /// <returns>A DDImageMetada metadata data object.</returns>
        public static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel)
        {
            // Returns null when the document has no raw info or its raw info is of an unsupported
            // type.
            var rawData = GetRawData(mediaBaseModel);
            if (rawData == null)
                return null;
            // The region from the raw data is always replaced with the document's effective
            // region.
            return PatchData(rawData, mediaBaseModel);
        }

        /// <summary>
        /// Patches the data.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <returns>
        /// Data.
        /// </returns>
        private static DDImageMetadata PatchData(DDImageMetadata rawData, IMediaBaseModel mediaBaseModel)
        {
            // Region is an S4.1 Value, we need to set the value read from the media base model.
            rawData.Regio = mediaBaseModel.EffectiveRegion;
            return rawData;
        }

        /// <summary>
        /// Constructs the SW string by the original SW string and the defined acquisition info (auto corr).
        /// </summary>
        /// <param name="mediaBaseModel">Represets the media based(document) model data.</param>
        /// <param name="oldSwString">The original SW string of the media document (raw file).</param>
        /// <param name="wasImport">Flag that the file was imported into the database.</param>
        /// <returns></returns>
        private static string UpdateSwString(IMediaBaseModel mediaBaseModel, string oldSwString, bool wasImport)
        {
            // Null when the document has no orientation marker list, so the SW string builders get
            // three states: true, false or unknown.
            bool? wasAutoCorrected = mediaBaseModel.AcquisitionInfo.OrientationMarkers?.Any();

            // A stored SW string is adapted for classic export; without one a new string is built
            // for S4 export.
            if (!string.IsNullOrWhiteSpace(oldSwString))
            {
                return XGSoftwareString.CreateSwStringForClassicExport(oldSwString, wasImport, wasAutoCorrected);
            }

            return XGSoftwareString.CreateSwStringForS4Export(wasAutoCorrected);
        }

        /// <summary>
        /// Gets the raw-file meta information of a media document by its raw info type parameter.
        /// </summary>
        /// <param name="mediaBaseModel">Represets the media based(document) model data.</param>
        /// <returns>DDImageMetadata.</returns>
        private static DDImageMetadata GetRawData(IMediaBaseModel mediaBaseModel)
        {
            // Type checks run in a fixed order and the first match wins; a raw info object that is
            // none of these four types gives null.
            var rawInfo = mediaBaseModel.GetAcquisitionRawInfo();
            var evvovikTiffRawInfo = rawInfo as EvvovikTiffRawInfo;
            if (evvovikTiffRawInfo != null)
                return GetDDImageMetadata(mediaBaseModel, evvovikTiffRawInfo);
            var dicomRawInfo = rawInfo as DicomRawInfo;
            if (dicomRawInfo != null)
                return GetDDImageMetadata(mediaBaseModel, dicomRawInfo);
            var acquisitionRawInfo = rawInfo as AcquisitionRawInfo;
            if (acquisitionRawInfo != null)
                return GetDDImageMetadata(mediaBaseModel, acquisitionRawInfo);
            var acquisitionInfo = rawInfo as AcquisitionInfoS42;
            if (acquisitionInfo != null)
                return GetDDImageMetadata(mediaBaseModel, acquisitionInfo);
            return null;
        }

        /// <summary>
        /// Creates a DDImageMetadata from acquisition info .
        /// </summary>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <param name="acquisitionInfo">The acquisition information.</param>
        /// <returns>
        /// A DDImageMetaData reference.
        /// </returns>
        private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, AcquisitionInfoS42 acquisitionInfo)
        {
            // The legacy record has no make field, so the make is set to a fixed value.
            var retValue = new DDImageMetadata {Make = "Evvovik"};

            retValue.HW = acquisitionInfo.Hardware;
            // There are no stored dose values in this format, so the dose XML is built from the
            // document alone.
            retValue.NGDoseValues = FillNGDoseValues(mediaBaseModel, null);
            retValue.SW = UpdateSwString(mediaBaseModel, null, false);

            if (acquisitionInfo.AutoCal != null)
            {
                // The stored value is in seconds; for example, 0.0425 s becomes 42.5 ms and is
                // written as "V,1 C,42" or "V,1 C,43", depending on rounding.
                double autoCorrValueInMilliSeconds = acquisitionInfo.AutoCal.Value * 1000; // Autocor values are stored in seconds in the import database entities.
                retValue.AutoCorr = string.Format("V,1 C,{0:F0}", autoCorrValueInMilliSeconds); // Rounded to Milliseconds.
            }
            
            retValue.XRayParam = CommonLoadSaveTools.GetXRayParams(acquisitionInfo);

            // Order data, if found, fill responsible, request reason, request ID and pregnancy;
            // without an order those fields stay null.
            TrySetOrderDataFromMediaBaseModel(retValue, mediaBaseModel);
            return retValue;
        }


        /// <summary>
        /// Creates a DDImaegeMatadata from AcquisitionRawInfo.
        /// </summary>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <param name="acquisitionRawInfo">The acquisition raw information.</param>
        /// <returns>
        /// A DDImageMetaData reference.
        /// </returns>
        private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, AcquisitionRawInfo acquisitionRawInfo)
        {
            // Keys that are missing give an empty string, not null, for every field read here.
            var retValue = new DDImageMetadata
                      {
                          Make = FindData(acquisitionRawInfo, "Make"),
                          Site = FindData(acquisitionRawInfo, "Site"),
                          HW = FindData(acquisitionRawInfo, "HW"),
                          SW = UpdateSwString(mediaBaseModel, FindData(acquisitionRawInfo, "SW"), false),
                          XRayParam = FindData(acquisitionRawInfo, "XRayParam"),
                          AutoCorr = FindData(acquisitionRawInfo, "AutoCorr"),
                          Regio = FindData(acquisitionRawInfo, "Regio"),
                          Type = FindData(acquisitionRawInfo, "Type")
                      };
            var ngDoseValues = FindData(acquisitionRawInfo, "NGDoseValues");
            retValue.NGDoseValues = FillNGDoseValues(mediaBaseModel, ngDoseValues);
            retValue.NGDevicePluginData = FindData(acquisitionRawInfo, "NGDevicePluginData");
            retValue.NGPostProcessing = FindData(acquisitionRawInfo, "NGPostProcessing");
            retValue.NGTypeVerbose = FindData(acquisitionRawInfo, "NGTypeVerbose");
            TrySetOrderDataFromMediaBaseModel(retValue, mediaBaseModel);
            return retValue;
        }

        /// <summary>
        /// Creates a DDImageMetadata from SirnoaTiffRawInfo.
        /// </summary>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <param name="evvovikTiffRawInfo">The media storage raw information.</param>
        /// <returns>
        /// A DDImageMetaData reference.
        /// </returns>
        private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, EvvovikTiffRawInfo evvovikTiffRawInfo)
        {
            // Site comes from the HostComputer tag and HW from the Model tag. Region and type both
            // come from the supplemental take type string.
            DDImageMetadata retValue = new DDImageMetadata();
            var freeImageTiffTags = evvovikTiffRawInfo.TiffTags;
            retValue.Make = FindData(freeImageTiffTags, "Make");
            retValue.Site = FindData(freeImageTiffTags, "HostComputer");
            retValue.HW = FindData(freeImageTiffTags, "Model");
            // TIFF data are passed as imported (true) when the SW string is built.
            retValue.SW = UpdateSwString(mediaBaseModel, FindData(freeImageTiffTags, "Software"), true);
            retValue.XRayParam = CommonLoadSaveTools.GetXRayParams(evvovikTiffRawInfo.EvvovikSupplemental);
            retValue.AutoCorr = CommonLoadSaveTools.GetAutoCorr(evvovikTiffRawInfo.EvvovikSupplemental);
            string takeType = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo.EvvovikSupplemental.SzTakeType);
            retValue.Regio = ClassicTakeTypeHelper.GetRegio(takeType);
            retValue.Type = ClassicTakeTypeHelper.GetType(takeType);
            // Order-related fields come from the TIFF properties, and no order lookup is done on
            // this path.
            var ngProperties = ConvertTools.GetNgProperties(freeImageTiffTags);
            retValue.NGDoseValues = FillNGDoseValues(mediaBaseModel, ngProperties.NgDoseValues);
            retValue.NGDevicePluginData = ngProperties.NgDevicePluginData;
            retValue.NGPostProcessing = ngProperties.NgPostProcessing;
            retValue.NGTypeVerbose = ngProperties.NgTypeVerbose;
            retValue.NGResponsible = ngProperties.NgResponsible;
            retValue.NGRequestReason = ngProperties.NgRequestReason;
            retValue.NGRequestID = ngProperties.NgRequestID;
            return retValue;
        }

        /// <summary>
        /// Creates a DDImageMetadata from DicomRawInfo.
        /// </summary>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <param name="dicomRawInfo">The dicom raw information.</param>
        /// <returns>
        /// A DDImageMetaData reference.
        /// </returns>
        private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, DicomRawInfo dicomRawInfo)
        {
            var image = new DDImageMetadata();
            // Attributes missing from the image XML leave their field null. The whole DICOM branch
            // also does no order lookup.
            using (var dicomReader = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader)))
            {
                var imageXml = dicomReader.ImageXml();
                SetFromImageXml(imageXml, "make", v => image.Make = v);
                SetFromImageXml(imageXml, "site", v => image.Site = v);
                SetFromImageXml(imageXml, "hw", v => image.HW = v);
                SetFromImageXml(imageXml, "sw", v => image.SW = v);
                // Must run after "sw" is read so that the stored string, if any, is adapted
                // instead of being replaced.
                image.SW = UpdateSwString(mediaBaseModel, image.SW, true);
                SetFromImageXml(imageXml, "xrayp", v => image.XRayParam = v);
                SetFromImageXml(imageXml, "autcr", v => image.AutoCorr = v);
                // Region and type are taken from the stored data only for files from this
                // manufacturer. The derivation description takes priority over the XML attributes.
                if (CommonLoadSaveTools.HasEvvovikManufacturer(dicomReader))
                {
                    if (dicomReader.DicomMediaInfo.DerivationDescription.IsNotNullOrEmpty())
                    {
                        string derivationDescription = dicomReader.DicomMediaInfo.DerivationDescription;
                        image.Regio = ClassicTakeTypeHelper.GetRegio(derivationDescription);
                        image.Type = ClassicTakeTypeHelper.GetType(derivationDescription);
                    } 
                    else
                    {
                        SetFromImageXml(imageXml, "regio", v => image.Regio = v);
                        SetFromImageXml(imageXml, "type", v => image.Type = v);
                    }
                }
                // Fallbacks for other manufacturers, or when nothing was stored: type from the
                // modality and region from the anatomic structure sequence.
                if (string.IsNullOrEmpty(image.Type))
                    image.Type = CommonLoadSaveTools.TryGetClassicTypeFromModality(dicomReader);
                if (string.IsNullOrEmpty(image.Regio))
                    image.Regio = CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dicomReader);
                // Unknown property names are ignored. If a name appears more than once, the last
                // value wins.
                foreach (XElement property in imageXml.Elements("PROPERTY"))
                {
                    string propName = (string)property.Attribute("name");
                    string propValue = XDocumentUtil.DecodeXgLineBreaks((string)property.Attribute("value"));
                    switch (propName)
                    {
                        case "NGDoseValues":
                            image.NGDoseValues = FillNGDoseValues(mediaBaseModel, propValue);
                            break;
                        case "NGDevicePluginData":
                            image.NGDevicePluginData = propValue;
                            break;
                        case "NGPostProcessing":
                            image.NGPostProcessing = propValue;
                            break;
                        case "NGTypeVerbose":
                            image.NGTypeVerbose = propValue;
                            break;
                        case "NGRequestReason":
                            image.NGRequestReason = propValue;
                            break;
                        case "NGResponsible":
                            image.NGResponsible = propValue;
                            break;
                        case "NGRequestID":
                            image.NGRequestID = propValue;
                            break;
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Fills the ng dose values.
        /// </summary>
        /// <param name="mediaBaseModel">The media base model.</param>
        /// <param name="ngDoseValuesOld">The ng dose values old.</param>
        /// <returns>
        /// A string reference.
        /// </returns>
        private static string FillNGDoseValues(IMediaBaseModel mediaBaseModel, string ngDoseValuesOld)
        {
            // Old dose values may be null or not valid XML; the parse and element helpers are
            // expected to provide a DOSEVALUES element, which is then completed from the document.
            var ngDoseValuesXml = XDocumentUtil.SaveElement(XDocumentUtil.SaveParse(ngDoseValuesOld), "DOSEVALUES");
            return ConvertTools.FillNgDoseValuesXml(mediaBaseModel, ngDoseValuesXml);
        }

        /// <summary>
        /// Sets the field only when the attribute exists, so an earlier value is never overwritten
        /// with null.
        /// </summary>
        private static void SetFromImageXml(XElement imageXml, string attributeName, System.Action<string> setter)
        {
            var value = (string) imageXml.Attribute(attributeName);
            if (value != null)
            {
                setter(value);
            }
        }

        /// <summary>
        /// Finds the data by key.
        /// </summary>
        /// <param name="acquisitionRawInfo">The acquisition raw information.</param>
        /// <param name="key">The key.</param>
        /// <returns>
        /// A string reference.
        /// </returns>
        private static string FindData(AcquisitionRawInfo acquisitionRawInfo, string key)
        {
            // The first entry with a matching key wins. A missing key gives an empty string.
            var searchResult = acquisitionRawInfo.AcquisitionData.Find(it => it.Item1 == key);
            return searchResult == null ? string.Empty : searchResult.Item2;
        }

        /// <summary>
        /// Finds the data by key.
        /// </summary>
        /// <param name="freeImageTiffTags">The free image tiff tags.</param>
        /// <param name="key">The key.</param>
        /// <returns>
        /// A string reference.
        /// </returns>
        private static string FindData(List<FreeImageTiffTag> freeImageTiffTags, string key)
        {
            var searchResult = freeImageTiffTags.Find(it => it.TagKey == key);
            // FreeImageTiffTag is compared with its default value because Find returns default
            // when nothing matches. A missing tag gives an empty string.
            return searchResult.Equals(default(FreeImageTiffTag)) ? string.Empty : searchResult.TagValue;
        }

        /// <summary>
        /// Tries to get the receipt for the ImageMetadata of its DocumentModel.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="mediaBaseModel">The media base model.</param>
        private static void TrySetOrderDataFromMediaBaseModel(DDImageMetadata image, IMediaBaseModel mediaBaseModel)
        {
            var probablyOrder = mediaBaseModel.TryGetOrderFromTree();

            if (probablyOrder == null)
                return;

            // A missing doctor gives an empty string. An external order ID of 0 is treated as
            // absent and also gives an empty string.
            image.NGResponsible = probablyOrder.IndicatingDoctor != null ? probablyOrder.IndicatingDoctor.FullName : string.Empty;
            image.NGRequestReason = probablyOrder.Reason;
            image.NGRequestID = probablyOrder.ExternalOrderId != 0 ? probablyOrder.ExternalOrderId.ToString() : string.Empty;
            image.NGPregnant = ToPregnancy(probablyOrder.Patient);

        }

        private static string ToPregnancy(PatientSnapshot patient)
        {
            // Pregnancy is written as the code "2" for pregnant and "0" otherwise; there is no
            // unknown value.
            return patient.IsPatientPregnant ? "2" : "0";
        }
    }
}
