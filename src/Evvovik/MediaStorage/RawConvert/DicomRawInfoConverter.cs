/*
 * Builds an IAcquisitionInfo from a raw DICOM header byte array. A DicomReader over that header
 * supplies two things: the image XML attributes (sw, make, hw, type, regio, xrayp, autcr, ts) and
 * the DICOM module values. The general part is built first; its region and take type then feed the
 * orientation markers. DICOM windowing is turned into brightness and contrast normalized to [-1,
 * 1], and the VOI LUT sequence XML is expanded into a dense ushort table. Both go into the media
 * frame configuration. Volume data comes from the NGDataDescription property in the composite XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using static VelnoLin.Tools.MediaFileIO.DicomTagGroups.DicomImagingGroup;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class DicomRawInfoConverter
    {
        public static IAcquisitionInfo ConvertToAcquisitionInfo(this DicomRawInfo dicomRawInfo)
        {
            // The reader is disposed when the using block ends, so every read from it, including
            // the helper calls below, must stay inside the block.
            using (var dicomHeaderReader = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader)))
            {
                var xml = dicomHeaderReader.ImageXml();

                var general = BuildGeneralAcquisitionInfo(dicomHeaderReader, xml, dicomRawInfo.HeaderType);
                
                var acquisitionValues = ((string) xml.Attribute("xrayp")).GetDicomTagData();
                general.SetOrAddValues(acquisitionValues);
                var ngProperties = ConvertTools.GetNgProperties(xml);

                var xgSoftware = new XGSoftwareString((string)xml.Attribute("sw"));
                
                // Region and take type come from general, after SetClassicTakeType has applied the
                // fallbacks, not from the raw XML attributes. The width comes from the DICOM
                // Columns value.
                var orientationMarkers =
                RawInfoToAcquisitionInfoConverter
                    .ParseOrientationMarkers(dicomHeaderReader.DicomImaging.Columns, general.Region, general.TakeType, acquisitionValues, xgSoftware).ToList();


                var mediaFrameConfiguration = GetMediaFrameConfiguration(dicomRawInfo, dicomHeaderReader, ngProperties);
                
                var classicAcquisition = RawInfoToAcquisitionInfoConverter.ProcessEvvovikPrivateTag(general, ngProperties.NgDevicePluginData,
				ngProperties.NgDoseValues);

                var volumeSpecificAcquisitionInfo = TryGetVolumeSpecificAcquisitionInformation(dicomHeaderReader);

                return new AcquisitionInfo(general, mediaFrameConfiguration, orientationMarkers,
                RawInfoToAcquisitionInfoConverter.ParseAutoCorr((string)xml.Attribute("autcr")), classicAcquisition, volumeSpecificAcquisitionInfo);
            }
        }

        private static IMediaFrameConfiguration GetMediaFrameConfiguration(DicomRawInfo dicomRawInfo, DicomReader dicomHeaderReader, NgProperties parts)
        {
            var brightnessAndContrast = TryGetBrightnessContrast(dicomRawInfo, dicomHeaderReader);

            var lutTable = ConvertDcmtkXMLLutToLUTTable(dicomHeaderReader.DicomImaging.VOILUTSequence);

            return RawInfoToAcquisitionInfoConverter.ExtractMediaFrameConfiguration(parts.NgPostProcessing, false, brightnessAndContrast.Item1, brightnessAndContrast.Item2, lutTable);
        }

        /// <summary>
        /// Returns null if the composite XML reports no volume or no LibParams element is found for
        /// the volume node.
        /// </summary>
        private static VolumeSpecificAcquisitionInfo TryGetVolumeSpecificAcquisitionInformation(DicomReader dicomHeaderReader)
        {
            var combiFaceScanBlobs = new CombiFaceScanBlobs(dicomHeaderReader.CompositeXml());

            if (!combiFaceScanBlobs.HasVolume)
            {
                return null;
            }
            var libParams = TryGetLibParamsTag(combiFaceScanBlobs.VolumeNode);
            if (libParams == null)
            {
                return null;
            }
            return new VolumeSpecificAcquisitionInfo(RawInfoToAcquisitionInfoConverter.BuildSpatialInformationFromLibParams(libParams));
        }

        /// <summary>
        /// Values are computed only for DHT_RASTERIMAGE headers that are not RGB and have window
        /// center, window width and bits stored. Otherwise both results stay null. The maximum
        /// pixel value is 2^bits − 1; for example, BitsStored 12 gives 4095.
        /// </summary>
        private static Tuple<double?, double?> TryGetBrightnessContrast(DicomRawInfo dicomRawInfo, DicomReader dicomHeaderReader)
        {
            double? brightness = null;
            double? contrast = null;
            if (dicomRawInfo.HeaderType == DicomHeaderType.DHT_RASTERIMAGE && dicomHeaderReader.DicomImaging.PhotometricInterpretation != Photometric_Interpretation.RGB.ToString())
            {
                if (dicomHeaderReader.DicomImaging.WindowCenter.HasValue && dicomHeaderReader.DicomImaging.WindowWidth.HasValue && dicomHeaderReader.DicomImaging.BitsStored.HasValue)
                {
                    var bit = dicomHeaderReader.DicomImaging.BitsStored.Value;
                    ConvertDcmWindowingToBrightnessContrast(dicomHeaderReader.DicomImaging.WindowCenter.Value, dicomHeaderReader.DicomImaging.WindowWidth.Value, ((int)Math.Pow(2, bit) - 1), out brightness, out contrast);
                }
            }
            return Tuple.Create(brightness, contrast);
        }

        /// <summary>
        /// Type and region come first from the sanitized "type" and "regio" attributes. When a
        /// sanitized value is null, they fall back to the DICOM modality and the anatomic structure
        /// sequence respectively.
        /// </summary>
        private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(DicomReader dicomHeaderReader, XElement imageXml, DicomHeaderType headerType)
        {
            var xgSoftware = new XGSoftwareString((string)imageXml.Attribute("sw"));
            var general = new GeneralAcquisitionInfo()
            {
                Producer = (string)imageXml.Attribute("make"),
                Hardware = (string)imageXml.Attribute("hw"),
                AcquisitionDriver = xgSoftware.Logo + " " + xgSoftware.Version,
                AcquisitionDateTime = TryGetAcquisitionDateTime(dicomHeaderReader, imageXml),
                ExposureTime = dicomHeaderReader.DicomRadiation.ExposureTime,
                XRayTubeCurrent = dicomHeaderReader.DicomRadiation.XRayTubeCurrent,
                XRayTubeVoltage = dicomHeaderReader.DicomRadiation.KVp,
                ImageAreaDoseProduct = dicomHeaderReader.DicomRadiation.ImageAndFluoroscopyAreaDoseProduct
            };
            string classicType = ClassicTakeTypeHelper.SanitizeTakeTypePart((string)imageXml.Attribute("type")) ??
                                 CommonLoadSaveTools.TryGetClassicTypeFromModality(dicomHeaderReader);
            string classicRegion = ClassicTakeTypeHelper.SanitizeTakeTypePart((string)imageXml.Attribute("regio")) ??
                                 CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dicomHeaderReader);

            general.SetClassicTakeType(classicType, classicRegion);

            return general;
        }

        /// <summary>
        /// The DICOM acquisition date/time takes priority. Otherwise the "ts" attribute must match
        /// "yyyy-MM-ddTHH:mm:ss" exactly. A missing attribute casts to null, which fails the parse
        /// and gives null.
        /// </summary>
        private static DateTime? TryGetAcquisitionDateTime(DicomReader dicomHeaderReader, XElement imageXml)
        {
            DateTime acquistionDateTime;
            var acquisitionDataTime = dicomHeaderReader.AcquisitionDateTime();
            if (acquisitionDataTime.HasValue)
            {
                return dicomHeaderReader.AcquisitionDateTime();
            }
            if (DateTime.TryParseExact((string) imageXml.Attribute("ts"),
                    "yyyy-MM-ddTHH:mm:ss", NumberFormatInfo.InvariantInfo,
                    DateTimeStyles.None, out acquistionDateTime))
            {
                return acquistionDateTime;
            }
            return null;
        }

        /// <summary>
        /// Takes the first COMPONENTS/COMPONENT/PROPERTY element under the node that is named
        /// NGDataDescription and has a value attribute. That value is parsed as XML, and its first
        /// FBPParams/LibParams element is returned.
        /// </summary>
        private static XContainer TryGetLibParamsTag(XNode composite)
        {
            const string XPATH_COMPONENT_NGDATA =
                "./COMPONENTS/COMPONENT/PROPERTY[@name='NGDataDescription' and @value]";
            XElement componentNgData = composite.XPathSelectElements(XPATH_COMPONENT_NGDATA).FirstOrDefault();
            if (componentNgData == null)
            {
                return null;
            }
            return XDocumentUtil.SaveParse((string)componentNgData.Attribute("value")).Elements("FBPParams").Elements("LibParams").FirstOrDefault();
        }

        /// <summary>
        /// Expands a VOI LUT sequence, given as XML, into a table indexed directly by pixel value.
        /// The LUTDescriptor holds "entries\first mapped value\bits". Any missing element, wrong
        /// descriptor length, unsupported bit depth or short data gives null.
        /// </summary>
        private static ushort[] ConvertDcmtkXMLLutToLUTTable(string voilutSequence)
        {
            if (voilutSequence.IsNullOrEmpty())
            {
                return null;
            }
            var xml = XDocumentUtil.TryParse(voilutSequence);
            if (xml == null)
            {
                return null;
            }
            var lutDescriptorElement = xml.XPathSelectElement("sequence/item/element[@name='LUTDescriptor']");
            if (lutDescriptorElement == null)
            {
                return null;
            }
            // A descriptor part that is not an integer throws a FormatException here instead of
            // returning null.
            var lutDescriptor =
                lutDescriptorElement.Value.Split(new[] {"\\"}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(i => int.Parse(i, NumberStyles.Integer)).ToList();
            if (lutDescriptor.Count != 3)
            {
                return null;
            }
            int offsetBegin = Convert.ToInt32(lutDescriptor[1]);
            int numEntries = Convert.ToInt32(lutDescriptor[0]);
            int bitsPerEntry = Convert.ToInt32(lutDescriptor[2]);
            if (bitsPerEntry != 8 && bitsPerEntry != 16)
            {
                return null;
            }
            if (offsetBegin < 0 || numEntries < 0 || offsetBegin > ushort.MaxValue)
            {
                return null;
            }
            // Following the DICOM convention, 0 entries in the descriptor means 65536.
            if (numEntries == 0)
            {
                numEntries = 65536;
            }
            // The table covers at least 2^bits indexes and grows to reach offset + entries.
            // Example: descriptor 256\100\8 gives 1<<8 = 256, which is less than 356, so the size
            // is 356.
            int tableSize = 1 << bitsPerEntry;
            if (tableSize < offsetBegin + numEntries)
            {
                tableSize = offsetBegin + numEntries;
            }

            var lutDataElement = xml.XPathSelectElement("sequence/item/element[@name='LUTData']");
            if (lutDataElement == null)
            {
                return null;
            }
            List<ushort> lutData;
            XAttribute vrAttribute = lutDataElement.Attribute("vr");
            if (vrAttribute == null)
            {
                return null;
            }
            // With VR "US" the data values are read as decimal; any other VR is read as
            // hexadecimal.
            if (vrAttribute.Value == "US")
            {
                lutData =
                    lutDataElement.Value.Split(new[] {"\\"}, StringSplitOptions.RemoveEmptyEntries)
                        .Select(i => ushort.Parse(i, NumberStyles.Integer)).ToList();
            }
            else
            {
                lutData =
                   lutDataElement.Value.Split(new[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(i => ushort.Parse(i, NumberStyles.AllowHexSpecifier)).ToList();
            }
            // Too few data values is rejected; values beyond numEntries are ignored.
            if (lutData.Count < numEntries)
            {
                return null;
            }
            // Indexes below the offset take the first LUT value, the mapped range copies the data,
            // and indexes past the range repeat the last value. With 256\100\8: indexes 0–99 are
            // data[0], and 100–355 are data[0..255].
            var lutTable = new ushort[tableSize];
            for (int i = 0; i < offsetBegin; i++)
            {
                lutTable[i] = lutData[0];
            }
            for (int i = offsetBegin; i < offsetBegin + numEntries; i++)
            {
                lutTable[i] = lutData[i - offsetBegin];
            }
            ushort lastValue = lutData[numEntries - 1];
            for (int i = offsetBegin + numEntries; i < tableSize; i++)
            {
                lutTable[i] = lastValue;
            }

            return lutTable;
        }

        /// <summary>
        /// Converts a DICOM window into brightness and contrast, each normalized and clamped to
        /// [-1, 1]. Both stay null when the window width is slightly above 1 (AlmostEqual to 1),
        /// because neither branch assigns them.
        /// </summary>
        private static void ConvertDcmWindowingToBrightnessContrast(double windowCenter, double windowWidth,
            int maxValue, out double? brightness, out double? contrast)
        {
            brightness = null;
            contrast = null;
            // For a width of 1 or less, the center is clamped to [0, maxValue + 1] and contrast is
            // set to its maximum. After normalization, contrast is 1.
            if (windowWidth <= 1.0)
            {
                if (windowCenter < 0.0)
                {
                    windowCenter = 0.0;
                }
                else if (windowCenter > (maxValue + 1.0))
                {
                    windowCenter = maxValue + 1.0;
                }

                brightness = -2 * windowCenter + maxValue + 1;
                contrast = maxValue;
            }
            else if (!windowWidth.AlmostEqual(1.0))
            {
                // a is the slope of the window line and c is its value at mid-range. Example with
                // maxValue 4095, center 2048 and width 4096: a = 1 and c = 0, giving contrast 0
                // and brightness 0.
                double a = maxValue / (windowWidth - 1);
                double c = maxValue / 2.0 - maxValue * (windowCenter - 0.5) / (windowWidth - 1);
                // a < 1 means the window is wider than the pixel range, so contrast comes out
                // negative. A narrower window gives a > 1. For example, width 2048 and center 2048
                // give a ≈ 2, contrast ≈ 1024 and brightness ≈ 0.
                if (a < 1.0)
                {
                    contrast = (a - 1) * maxValue / 2;
                    brightness = ((c + contrast) * maxValue) / (maxValue + 1);
                }
                else if (!a.AlmostEqual(0))
                {
                    contrast = (1 - 1 / a) * maxValue / 2;
                    brightness = ((c / a * maxValue) / (maxValue + 1)) + contrast;
                }
            }
            if (contrast.HasValue)
            {
                // Contrast is divided by maxValue / 2 and brightness by (2·maxValue + 1) / 2. In
                // the width-2048 example, contrast becomes about 1024·2/4095 ≈ 0.5.
                contrast = (contrast.Value * 2 / maxValue).Clamp(-1.0, 1.0);
                brightness = (brightness.Value * 2 / ((2 * maxValue) + 1)).Clamp(-1.0, 1.0);
            }
        }
    }
}
