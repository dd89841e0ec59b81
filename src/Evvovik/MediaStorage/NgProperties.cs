using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// provides methods to generate and extract NGProperties
    /// </summary>
    public static class ConvertTools
    {
        /// <summary>
        /// Converts the Doseparameters in the given MediaBaseModle to a new DoseValues structure and alters the
        /// given Image XML by applying the new DoseValues. Return the result as XML string.
        /// </summary>
        /// <param name="mediaBaseModel">base model containig the dose parameters</param>
        /// <param name="doseValues">The container with the old dose value elements</param>
        /// <returns>The XML string with the new dose values</returns>
        public static string FillNgDoseValuesXml(IMediaBaseModel mediaBaseModel, XContainer doseValues)
        {
            // AcquisitionInfo.General is dereferenced without a check, so it must be set even when
            // no dose value is present.
            IGeneralAcquisitionInfo generalAq = mediaBaseModel.AcquisitionInfo.General;

            NGDoseValuesElements elements = new NGDoseValuesElements();

            // Each value is written only when it has a value. Absent values leave any existing
            // element in doseValues untouched rather than removing it.
            if (mediaBaseModel.EffectiveDap.HasValue)
            {
                var dapElem = elements.ProvideDapElement(mediaBaseModel.EffectiveDap.Value);
                // doseValues is modified in place, so the caller's container also changes, not
                // just the returned string.
                doseValues.InsertOrUpdateValueByTag(dapElem);
            }

            if (generalAq.ExposureTime.HasValue)
            {
                var exposureTimeElem = elements.ProvideExposureTimeElement(generalAq.ExposureTime.Value);
                doseValues.InsertOrUpdateValueByTag(exposureTimeElem);
            }
            if (generalAq.XRayTubeVoltage.HasValue)
            {
                var kvpElem = elements.ProvideKvpElement(generalAq.XRayTubeVoltage.Value);
                doseValues.InsertOrUpdateValueByTag(kvpElem);
            }
            if (generalAq.XRayTubeCurrent.HasValue)
            {
                var tubeCurrentElem = elements.ProvideXRayTubeCurrentElement(generalAq.XRayTubeCurrent.Value);
                doseValues.InsertOrUpdateValueByTag(tubeCurrentElem);
            }
            // The XML is returned on one line without indentation.
            return doseValues.ToString(SaveOptions.DisableFormatting | SaveOptions.OmitDuplicateNamespaces);
        }

        /// <summary>
        /// extracts the given NG-Properties out of the XML of an IMAGE element
        /// </summary>
        /// <param name="imageXml">The image element that may contain NG-Properties</param>
        /// <returns>An NgProperties object containing the extracted properties</returns>
        public static NgProperties GetNgProperties(this XContainer imageXml)
        {
            // The PROPERTY elements are materialized once, so the eight lookups below don't
            // re-walk the element tree.
            var properties = imageXml.Elements("PROPERTY").ToArray();
            return new NgProperties
            {
                NgDoseValues = ExtractFromProperty(properties, "NGDoseValues"),
                NgDevicePluginData = ExtractFromProperty(properties, "NGDevicePluginData"),
                NgPostProcessing = ExtractFromProperty(properties, "NGPostProcessing"),
                NgTypeVerbose = ExtractFromProperty(properties, "NGTypeVerbose"),
                NgRequestID = ExtractFromProperty(properties, "NGRequestID"),
                NgRequestReason = ExtractFromProperty(properties, "NGRequestReason"),
                NgPregnant = ExtractFromProperty(properties, "NGPregnant"),
                NgResponsible = ExtractFromProperty(properties, "NGResponsible"),
            };
        }

        /// <summary>
        /// extracts the given property/NG-Property from a given list of property xml elements
        /// </summary>
        /// <param name="properties">list of properties to extract from</param>
        /// <param name="elementName">name of the property to extract</param>
        /// <returns>The extracted property</returns>
        private static string ExtractFromProperty(IEnumerable<XElement> properties, string elementName)
        {
            // Two PROPERTY elements with the same name make SingleOrDefault throw
            // InvalidOperationException. A missing element or a missing value attribute yields
            // null.
            string extensionXml = properties.Where(it => (string)it.Attribute("name") == elementName)
                                            .Select(it => (string)it.Attribute("value"))
                                            .SingleOrDefault();

            return extensionXml != null
                ? extensionXml.DecodeXgLineBreaks()
                : null;
        }

        /// <summary>
        /// Extracts the NG-Properties from the given tiff TiffTags attributes
        /// </summary>
        /// <param name="tiffTags">A list of FreeImage TIFF tags</param>
        /// <returns>An NgProperties object containing the extracted properties</returns>
        public static NgProperties GetNgProperties(List<FreeImageTiffTag> tiffTags)
        {
            // read tiff Attributes
            var privateTagData = FreeImageReader.GetTiffTagAsString(tiffTags, "EvvovikPrivateTag");
            // Artist is only used as a fallback for NgResponsible when the extension has no
            // NGResponsible entry.
            var artist = FreeImageReader.GetTiffTagAsString(tiffTags, "Artist");

            // extract EXTENTION from EvvovikTag
            var extensionTag = XDocumentUtil.SaveParse(privateTagData.DecodeXgLineBreaks()).Element("EXTENSION") ?? new XElement("EXTENSION");

            return new NgProperties
            {
                NgDoseValues = ExtractFromElement(extensionTag, "NGDoseValues"),
                NgDevicePluginData = ExtractFromElement(extensionTag, "DEVICEPLUGINDATA"),
                NgPostProcessing = ExtractFromElement(extensionTag, "POSTPROCESSING"),
                NgTypeVerbose = ExtractFromElement(extensionTag, "NGTypeVerbose"),
                NgRequestID = ExtractFromElement(extensionTag, "NGRequestID"),
                NgRequestReason = ExtractFromElement(extensionTag, "NGRequestReason"),
                NgPregnant = ExtractFromElement(extensionTag, "NGPregnant"),
                NgResponsible = ExtractFromElement(extensionTag, "NGResponsible") ?? artist,
            };
        }

        /// <summary>
        /// extracts a value from a given extension xml element
        /// </summary>
        /// <param name="extensionTag">The xml container to extract the value from</param>
        /// <param name="elementName">The name of the element that the value shall be extracted from</param>
        /// <returns>The extracted value of the given element</returns>
        private static string ExtractFromElement(XContainer extensionTag, string elementName)
        {
            var dapElement = extensionTag.Element(elementName);
            // Values come from the "data" attribute here, while the PROPERTY path reads "value".
            // An element without "data" yields null.
            return dapElement != null ? (string)dapElement.Attribute("data") : null;
        }
    }

    /// <summary>
    /// Provides easy access to the attributes of a NGProperties xml structure
    /// </summary>
    public class NgProperties
    {
        /// <summary>
        /// The NgDevicePluginData property
        /// </summary>
        public string NgDevicePluginData { get; set; }

        /// <summary>
        /// The NgDoseValues attribute
        /// </summary>
        public string NgDoseValues { get; set; }

        /// <summary>
        /// The NgPostProcessing property
        /// </summary>
        public string NgPostProcessing { get; set; }

        /// <summary>
        /// The NgResponsible property
        /// </summary>
        public string NgResponsible { get; set; }

        /// <summary>
        /// The NGTypeVerbose property
        /// </summary>
        public string NgTypeVerbose { get; set; }

        /// <summary>
        /// The NGRequestReason property
        /// </summary>
        public string NgRequestReason { get; set; }

        /// <summary>
        /// The NGRequestID property
        /// </summary>
        public string NgRequestID { get; set; }

        /// <summary>
        /// The NG pregnant property
        /// </summary>
        public string NgPregnant { get; set; }
    }

    /// <summary>
    /// XG plugin GUIDs
    /// These plugin GUIDs are used within acquisition station data from devices
    /// and may be needed for distinction
    /// </summary>
    public static class XGPluginGuids
    {
        /// <summary>
        /// Galileous GUID
        /// </summary>
        public readonly static Guid GALILEOS = new Guid("bbdacf49-3a13-4494-ab47-ac92a7c69e29");

        /// <summary>
        /// XG3D plugin Uuid
        /// </summary>
        public readonly static Guid XG3D = new Guid("{f1e0ba7a-2700-4087-ad4c-e9cf7c41d1c3}");

        /// <summary>
        /// XIOS GUID E 
        /// </summary>
        /// <remarks>
        /// former XIOS XG5 GUID
        /// </remarks>
        public readonly static Guid XIOS_PLUS_ETHERNET = new Guid("e73dd509-a960-4cfc-8204-f2cc44488ccc");

        /// <summary>
        /// XIOS GUID U
        /// </summary>
        /// <remarks>
        /// former XIOS XG5 GUID
        /// </remarks>
        public readonly static Guid XIOS_PLUS_USB = new Guid("4ebc6033-0060-487e-8494-5cd5b024c963");

        /// <summary>
        /// XIOS GUID USB
        /// </summary>
        /// <remarks>
        /// former XIOS USB GUID
        /// </remarks>
        public readonly static Guid XIOS_USB = new Guid("477477a5-f794-41eb-ad64-3e9c24096683");

        /// <summary>
        /// XIOS XG GUID
        /// </summary>
        public readonly static Guid XIOS_XG = new Guid("{2F810ED9-5723-4BF8-B9E6-B51BE7263F50}");

        /// <summary>
        /// OPXG GUID
        /// </summary>
        public readonly static Guid OPXG = new Guid("D00A07DC-7AED-11D7-BB6F-00E0292C9AA8");

        /// <summary>
        /// Generic Capture GUID
        /// </summary>
        public readonly static Guid GENERIC = new Guid("EEB18ECE-ECD7-4074-839C-2BB34E6F07C1");

        /// <summary>
        /// Plugin GUID for Astra 
        /// All Astra sensors use the same plugin, so distinction may only be
        /// reached this way
        /// </summary>
        public readonly static Guid ASTRA = new Guid("{BCAD82E7-4D56-40EC-B50F-756992057AA5}");

        /// <summary>
        /// XG3d Data Filter plugin GUID
        /// </summary>
        public readonly static Guid XIOS_XG_FILTER = new Guid("{721C51E0-115C-4A2C-ACF3-ECFFE7A07E25}");

        /// <summary>
        /// XG3D view application plugin GUID
        /// </summary>
        public readonly static Guid XIOS_XG_VIEW = new Guid("{79677C7D-40E1-4E4A-86B3-7CFE2A0DA03F}");

        /// <summary>
        /// GALAXIS applcation plugin GUID
        /// </summary>
        public readonly static Guid GALAXIS = new Guid("F575D35B-86B4-4245-9E67-29DA54AA46A2");

        /// <summary>
        /// Sicat Suite application plugin GUID
        /// </summary>
        public readonly static Guid SICAT_SUITE = new Guid("CCCCD35B-86B4-4245-9E67-29DA54AA46A2");

        /// <summary>
        /// Dolphin Connect app plugin GUID
        /// </summary>
        public readonly static Guid DOLPHIN_CONNECT = new Guid("423D47E6-D211-4812-9959-473A95AAEBED");

        /// <summary>
        /// Face-Scan obj export plugin GUID
        /// </summary>
        public readonly static Guid FACESCAN_OBJ_EXPORT = new Guid("051DE4B0-4399-4D6C-8FC9-A568D1812C69");

        /// <summary>
        /// DICOM Wrap & Go plugin GUID
        /// </summary>        
        public readonly static Guid DICOM_WRAP_AND_GO = new Guid("8FC14FD4-32AD-4FFD-B576-3417C97707A9");

        /// <summary>
        /// DICOM third party export plugin GUID
        /// </summary>        
        public readonly static Guid DICOM_EXAM_EXPORT = new Guid("EF2565FE-CE23-4073-83F5-8E523F76AAF0");

        /// <summary>
        /// DICOM third party export plugin GUID
        /// </summary>        
        public readonly static Guid DICOM_THIRD_PARTY_EXPORT = new Guid("C53DFCF2-E1F3-4896-98C6-7C4B4EE9271B");

        /// <summary>
        /// DICOM_WLS_SEND_TO_DICOM plugin GUID
        /// </summary>
        public readonly static Guid DICOM_WLS_SEND_TO_DICOM = new Guid("4016FBFA-7808-4240-8961-2863981B171B");

        /// <summary>
        /// DICOM_WLS_CREATE_NEW_DICOM_STUDY plugin GUID
        /// </summary>
        public readonly static Guid DICOM_WLS_CREATE_NEW_DICOM_STUDY = new Guid("541F45C3-D197-434E-8B44-CF46AE4B711A");

        /// <summary>
        /// DICOM_WLS_SEND_VOLUME_FOR_THIRD_PARTY_TO_DICOM plugin GUID
        /// </summary>
        public readonly static Guid DICOM_WLS_SEND_VOLUME_FOR_THIRD_PARTY_TO_DICOM = new Guid("89FCCA71-2903-4A9A-8E1F-47DC54CCC8D7");

        /// <summary>
        /// DICOM_WLS_SEND_VOLUME_TO_DICOM plugin GUID
        /// </summary>
        public readonly static Guid DICOM_WLS_SEND_VOLUME_TO_DICOM = new Guid("82F8EBAD-9BA3-4313-AA85-4C3F246F6F9C");

        /// <summary>
        /// DICOM_WLS_SEND_IMAGE_TO_DICOM plugin GUID
        /// </summary>
        public readonly static Guid DICOM_WLS_SEND_IMAGE_TO_DICOM = new Guid("91055E8C-B025-4228-AF46-25B92DDD150D");

        /// <summary>
        /// XIOS scan plugin Guid
        /// </summary>
        /// <remarks>
        /// CS6 and Orthophos XG5 stations
        /// </remarks>
        public readonly static Guid XIOS_SCAN_PLUGIN_GUID = new Guid("E6D7C463-ABE6-4E3C-A112-D714052A7251");

        /// <summary>
        /// Evvovik Control administration plugin Guid
        /// </summary>
        public readonly static Guid EVVOVIK_CONTROL_ADMIN_PLUGIN_GUID = new Guid("2480C8C6-EBBA-474F-A0CA-F1482A8E91DE");

        /// <summary>
        /// DICOM print preview plugin Guid 
        /// for prints of exam data including all exam's images
        /// </summary>
        public readonly static Guid DICOM_PS_EXAM_PRINTPREVIEW_PLUGIN_GUID = new Guid("C8120789-4191-45F0-AB62-CC59594AC5A3");

        /// <summary>
        /// DICOM print preview plugin Guid 
        /// for prints of only one image from a given exam
        /// </summary>
        public readonly static Guid DICOM_PS_IMAGE_PRINTPREVIEW_PLUGIN_GUID = new Guid("C8120789-4191-45F0-AB62-CC59594AC5A1");

        /// <summary>
        /// Duerr Image Bridge XRay plugin Guid
        /// </summary>
        public readonly static Guid DUERR_IMAGE_BRIDGE_XRAY = new Guid("46605ED1-9CAF-48BA-B697-2DB47859BA46");

        /// <summary>
        /// Duerr Image Bridge Video plugin Guid
        /// </summary>
        public readonly static Guid DUERR_IMAGE_BRIDGE_VIDEO = new Guid("01C835A0-743A-4911-AE5C-0C0B1601833F");

        /// <summary>
        /// DICOM Q/R plugin GUID
        /// </summary>        
        public readonly static Guid DICOM_QR = new Guid("de2af5e0-af5f-483b-9a79-e3460395941e");

        /// <summary>
        /// DICOM Media Export/Create Media plugin GUID
        /// </summary>        
        public readonly static Guid DICOM_MEDIA_EXPORT = new Guid("996262d2-41dd-468e-b369-05232208973b");

        /// <summary>
        /// EPDF Export of current exam into DICOM Encapsulated PDF
        /// </summary>        
        public readonly static Guid DICOM_EXAM_EPDF_EXPORT = new Guid("548b3c91-8940-4f82-8f9a-0131e4b7bd4a");

    }
}
