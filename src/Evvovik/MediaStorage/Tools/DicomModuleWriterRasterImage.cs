/*
 * Turns a raster image model's default source into DICOM attributes and pixel bytes on a
 * DicomWriter. CreateStandardDicomModules writes the general modules, then the image pixel
 * attributes (photometric interpretation, sizes, bit depths and the anatomic region sequences),
 * then the pixel spacing. SetPixelData separately copies the pixels row by row into a tightly
 * packed buffer. Both paths branch on the same test: Bgr24 is written as three-sample RGB, and
 * every other format as one-sample MONOCHROME2. Anatomic codes come from the media descriptor's
 * take type, whose two-character type and region parts select a jaw, head, hand or single tooth
 * code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using DicomWrapper;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;
using static VelnoLin.Tools.MediaFileIO.DicomTagGroups.DicomImagingGroup;

namespace Evvovik.MediaStorage.Tools
{
    internal static class DicomModuleWriterRasterImage
    {
        /// <summary>
        /// Set raster image's pixel data in a DICOM file
        /// </summary>
        /// <param name="dicomWriter">Encoder for saving a media to a DICOM file</param>
        /// <param name="rasterImageModel">Raster image model containing image source</param>
        public static void SetPixelData(this DicomWriter dicomWriter, IRasterImageModel rasterImageModel)
        {
            // Header and pixel bytes come from the same default source instance. The header's
            // Stride is the byte length of one source row, padding included, so it can be larger
            // than the packed row length computed below.
            var header = rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;
            var pixelData = rasterImageModel.GetDefaultSourceInstance().RasterImage.PixelData;
            // Bytes per pixel, rounded up: Gray8 gives (8+7)/8 = 1, Gray16 gives (16+7)/8 = 2, and
            // Bgr24 gives (24+7)/8 = 3.
            var pixelDataDepth = (header.Format.BitsPerPixel + 7) / 8;
            // Packed row length without padding; for a 1000-pixel-wide Gray16 image this is 2000
            // bytes, while the source stride for the same image may be larger.
            var scanLine = header.PixelWidth * pixelDataDepth;
            // The output buffer holds exactly PixelHeight packed rows back to back, with no
            // padding between rows.
            var rawData = new byte[header.PixelHeight * scanLine];

            // Only Bgr24 takes the colour path; every other pixel format is copied byte for byte
            // and described as monochrome, matching the same test in
            // SetImagePixelModuleAttributes.
            if (header.Format == PixelFormats.Bgr24)
            {
                // DICOM doesn't use stride, therefore removing Stride required
                for (int y = 0; y < header.PixelHeight; y++)
                {
                    for (int x = 0; x < header.PixelWidth; x++)
                    {
                        // Offset of pixel x in packed output row y. Example: width 10, x = 2, y =
                        // 1 gives scanLine 30 and an offset of 6 + 30 = 36.
                        var xStride = 3 * x + y * scanLine;
                        // Offset of the same pixel in the padded source; with a stride of 32, the
                        // example above gives 6 + 32 = 38.
                        var zStride = 3 * x + y * header.Stride;
                        // The source stores blue, green, red, so writing source byte +2 first
                        // reverses the order and the output holds red, green, blue for each pixel,
                        // interleaved as planar configuration 0 declares.
                        rawData[xStride] = pixelData[zStride + 2];
                        rawData[xStride + 1] = pixelData[zStride + 1];
                        rawData[xStride + 2] = pixelData[zStride];
                    }
                }
                // Can't set in DicomDxImage-object
                dicomWriter.DicomDxImage.LossyImageCompression = string.Empty;
            }
            else
            {
                // DICOM doesn't use stride, therefore removing Stride required
                for (int p = 0; p < header.PixelHeight; p++)
                {
                    // Copies one packed row per iteration and skips the source padding; Stride
                    // must be at least scanLine, or the copy of the last row would read past the
                    // end of the pixel array.
                    Array.Copy(pixelData, p * header.Stride, rawData, p * scanLine, scanLine);
                }

                // Settings for Medical images
                dicomWriter.DicomImaging.PhotometricInterpretation = Photometric_Interpretation.MONOCHROME2.ToString();
                dicomWriter.DicomImaging.PresentationLUTShape = "IDENTITY";
                // Window centre is half the full value range, derived from the bit depth alone: 1
                // << (8 - 1) = 128 for Gray8 and 1 << 15 = 32768 for Gray16.
                dicomWriter.DicomImaging.WindowCenter = (1 << (header.Format.BitsPerPixel - 1));
                // Window width spans the full value range, 256 for Gray8 and 65536 for Gray16, so
                // the whole range of stored values maps onto the display range.
                dicomWriter.DicomImaging.WindowWidth = (1 << header.Format.BitsPerPixel);
                // Intercept 0 together with slope 1 keeps output values equal to stored values.
                dicomWriter.DicomImaging.RescaleIntersept = 0;
                // DICOM negative images are inverted
                dicomWriter.DicomImaging.RescaleSlope = 1;
                dicomWriter.DicomDxImage.PixelIntensityRelationship = "LIN";
                // Sign -1 with the LIN relationship states a linear relation in which higher pixel
                // values stand for less X-ray intensity.
                dicomWriter.DicomDxImage.PixelIntensityRelationshipSign = -1;
                dicomWriter.DicomDxImage.RescaleType = "US";
                // "00" marks the monochrome image as not lossily compressed; the colour path above
                // writes an empty string here instead.
                dicomWriter.DicomDxImage.LossyImageCompression = "00";
            }

            // Primary Digital X-Ray Image
            dicomWriter.SetStringValue(0x0008, 0x0008, "ORIGINAL\\PRIMARY");
            dicomWriter.DicomDxImage.BurnedInAnnotation = "NO";
            // The raw buffer is chosen by bit depth: 9 to 16 bits (Gray16) goes to the 16-bit
            // property, while 8-bit grayscale and 24-bit Bgr24 both go to the byte property. The
            // same packed byte array is passed in either case.
            if (header.Format.BitsPerPixel > 8 && header.Format.BitsPerPixel <= 16)
                dicomWriter.UInt16RawData = rawData;
            else
                dicomWriter.ByteRawData = rawData;
        }

        /// <summary>
        /// Create all the standard DICOM modules (for raster image media)
        /// </summary>
        /// <param name="dicomWriter">Encoder for saving a media to a DICOM file</param>
        /// <param name="rasterImageModel">Raster image model containing image source</param>
        public static void CreateStandardDicomModules(this DicomWriter dicomWriter, IRasterImageModel rasterImageModel)
        {
            // Writes the general modules first, then the pixel-module attributes and anatomic
            // sequences, then the pixel spacing. SetPixelData is not called here and has to be
            // invoked separately to supply the pixels.
            dicomWriter.CreateGeneralDicomModules(rasterImageModel);
            dicomWriter.SetImagePixelModuleAttributes(rasterImageModel);
            dicomWriter.SetMeasuresMacroAttributes(rasterImageModel);
        }

        /// <summary>
        /// Sets the DICOM tags for the image pixel module matching the raster image source
        /// </summary>
        /// <param name="dicomWriter">Encoder for saving a media to a DICOM file</param>
        /// <param name="rasterImageModel">Raster image model containing image source</param>
        public static void SetImagePixelModuleAttributes(this DicomWriter dicomWriter, IRasterImageModel rasterImageModel)
        {
            var header = rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;
            // Defaults to one sample per pixel; only Bgr24 raises it to three.
            ushort samplesPerPixel = 1;
            if (header.Format == PixelFormats.Bgr24)
            {
                samplesPerPixel = 3;
                dicomWriter.DicomImaging.PhotometricInterpretation = Photometric_Interpretation.RGB.ToString();
                // 0 means the red, green and blue samples of each pixel are interleaved, which is
                // the layout SetPixelData produces.
                dicomWriter.DicomImaging.PlanarConfiguration = 0;
            }
            else
            {
                dicomWriter.DicomImaging.PhotometricInterpretation = Photometric_Interpretation.MONOCHROME2.ToString();
            }
            dicomWriter.DicomImaging.SamplesPerPixel = samplesPerPixel;
            // DICOM rows and columns are 16-bit values, so these casts assume image dimensions no
            // larger than 65535.
            dicomWriter.DicomImaging.Rows = (ushort)header.PixelHeight;
            dicomWriter.DicomImaging.Columns = (ushort)header.PixelWidth;
            // Bits per sample: Bgr24 gives 24 / 3 = 8, Gray16 gives 16 / 1 = 16, and Gray8 gives
            // 8. Bits stored equals bits allocated, and the high bit is one less (7 or 15).
            dicomWriter.DicomImaging.BitsAllocated = (ushort)(header.Format.BitsPerPixel / samplesPerPixel);
            dicomWriter.DicomImaging.BitsStored = (ushort)(header.Format.BitsPerPixel / samplesPerPixel);
            dicomWriter.DicomImaging.HighBit = (ushort)((header.Format.BitsPerPixel / samplesPerPixel) - 1);
            // Tag 0028,0103 is Pixel Representation; 0 marks the samples as unsigned integers.
            dicomWriter.SetUInt16Value(0x0028, 0x0103, 0);
            // The two anatomic sequences are written last. Each returns early and writes nothing
            // when the take type does not split into two-character type and region parts.
            SetAnatomicRegion(dicomWriter, rasterImageModel);
            SetPrimaryAnatomicRegion(dicomWriter, rasterImageModel);
        }

        /// <summary>
        /// Writes one coded item into sequence 0008,2218 for the imaged region. Tooth types map to
        /// a jaw, type XP maps to both jaws, type XC maps to hand or head depending on the region,
        /// and any other type maps to head.
        /// </summary>
        private static void SetAnatomicRegion(DicomWriter dicomWriter, IRasterImageModel rasterImageModel)
        {
            var classicTakeType = rasterImageModel.MediaDescriptor.ClassicTakeType;
            var type = ClassicTakeTypeHelper.GetType(classicTakeType);
            var region = ClassicTakeTypeHelper.GetRegio(classicTakeType);
            // Both parts must be exactly two characters, otherwise no sequence is written; this
            // check also keeps type[0] below in range.
            if (type.Length != 2 || region.Length != 2)
                return;

            string anatomicRegionCodeValue;
            string anatomicRegionCodeMeaning;
            if (ClassicTakeTypeHelper.IsToothType(type))
            {
                // The first tooth character selects the jaw: 1, 2, 5 and 6 are the upper quadrants
                // (permanent and deciduous, as the meanings in SetPrimaryAnatomicRegion show), and
                // 3, 4, 7 and 8 are the lower ones. For example, type "36" gives T-11180,
                // Mandible.
                if (type[0] == '1' || type[0] == '2' || type[0] == '5' || type[0] == '6')
                {
                    anatomicRegionCodeValue = "T-11170";
                    anatomicRegionCodeMeaning = "Maxilla";
                }
                else if (type[0] == '3' || type[0] == '4' || type[0] == '7' || type[0] == '8')
                {
                    anatomicRegionCodeValue = "T-11180";
                    anatomicRegionCodeMeaning = "Mandible";
                }
                else
                {
                    // A tooth type whose first character is none of 1 to 8 falls back to both
                    // jaws.
                    anatomicRegionCodeValue = "T-D1217";
                    anatomicRegionCodeMeaning = "Maxilla and mandible";
                }
            }
            else if (type == "XP")
            {
                anatomicRegionCodeValue = "T-D1217";
                anatomicRegionCodeMeaning = "Maxilla and mandible";
            }
            else if (type == "XC")
            {
                // Within XC, only region "04" maps to Hand; every other region maps to Head, as
                // does every type not matched above.
                if (region == "04")
                {
                    anatomicRegionCodeValue = "T-D8700";
                    anatomicRegionCodeMeaning = "Hand";
                }
                else
                {
                    anatomicRegionCodeValue = "T-D1100";
                    anatomicRegionCodeMeaning = "Head";
                }
            }
            else
            {
                anatomicRegionCodeValue = "T-D1100";
                anatomicRegionCodeMeaning = "Head";
            }

            // The three entries form one coded item; the designator "SNM3" is the same for every
            // code this class writes.
            var keyValues = new List<DicomTag>
            {
                CreateDicomTag("CodeValue", anatomicRegionCodeValue),
                CreateDicomTag("CodingSchemeDesignator", "SNM3"),
                CreateDicomTag("CodeMeaning", anatomicRegionCodeMeaning),
            };

            dicomWriter.SetDcmSequence(0x0008, 0x2218, 0, keyValues.ToArray());
        }

        /// <summary>
        /// Writes one coded item into sequence 0008,2228 naming the single tooth for tooth take
        /// types. Non-tooth types write nothing here, so only the region sequence from
        /// SetAnatomicRegion describes them.
        /// </summary>
        private static void SetPrimaryAnatomicRegion(DicomWriter dicomWriter, IRasterImageModel rasterImageModel)
        {
            var classicTakeType = rasterImageModel.MediaDescriptor.ClassicTakeType;
            var type = ClassicTakeTypeHelper.GetType(classicTakeType);
            var region = ClassicTakeTypeHelper.GetRegio(classicTakeType);
            bool isToothType = ClassicTakeTypeHelper.IsToothType(type);
            // Unlike SetAnatomicRegion, this also returns for every type that is not a tooth type.
            if (type.Length != 2 || region.Length != 2 || !isToothType)
                return;

            // With no matching case for the second character, such as '9' in any quadrant or '6'
            // to '8' in quadrants 5 to 8, both strings stay empty and the item is still written
            // with an empty code value and meaning.
            string primaryAnatomicRegionCodeValue = string.Empty;
            string primaryAnatomicRegionCodeMeaning = string.Empty;


            // The first character picks the quadrant and the second picks the tooth within it. For
            // example, "36" goes to case '3' and then '6', giving T-54390, Mandibular left first
            // molar tooth.
            switch (type[0])
            {
                case '1':
                    switch (type[1])
                    {
                        case '8':
                            primaryAnatomicRegionCodeValue = "T-54210";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right third molar tooth";
                            break;
                        case '7':
                            primaryAnatomicRegionCodeValue = "T-54220";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right second molar tooth";
                            break;
                        case '6':
                            primaryAnatomicRegionCodeValue = "T-54230";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right first molar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54240";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right second premolar tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54250";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right first premolar tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54260";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right canine tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54270";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right lateral incisor tooth";
                            break;
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54280";
                            primaryAnatomicRegionCodeMeaning = "Maxillary right central incisor tooth";
                            break;
                    }
                    break;
                case '2':
                    switch (type[1])
                    {
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54290";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left central incisor tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54300";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left lateral incisor tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54310";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left canine tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54320";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left first premolar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54330";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left second premolar tooth";
                            break;
                        case '6':
                            primaryAnatomicRegionCodeValue = "T-54340";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left first molar tooth";
                            break;
                        case '7':
                            primaryAnatomicRegionCodeValue = "T-54350";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left second molar tooth";
                            break;
                        case '8':
                            primaryAnatomicRegionCodeValue = "T-54360";
                            primaryAnatomicRegionCodeMeaning = "Maxillary left third molar tooth";
                            break;
                    }
                    break;
                case '3':
                    switch (type[1])
                    {
                        case '8':
                            primaryAnatomicRegionCodeValue = "T-54370";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left third molar tooth";
                            break;
                        case '7':
                            primaryAnatomicRegionCodeValue = "T-54380";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left second molar tooth";
                            break;
                        case '6':
                            primaryAnatomicRegionCodeValue = "T-54390";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left first molar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54400";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left second premolar tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54410";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left first premolar tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54420";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left canine tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54430";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left lateral incisor tooth";
                            break;
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54440";
                            primaryAnatomicRegionCodeMeaning = "Mandibular left central incisor tooth";
                            break;
                    }
                    break;
                case '4':
                    switch (type[1])
                    {
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54450";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right central incisor tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54460";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right lateral incisor tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54470";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right canine tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54480";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right first premolar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54490";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right second premolar tooth";
                            break;
                        case '6':
                            primaryAnatomicRegionCodeValue = "T-54500";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right first molar tooth";
                            break;
                        case '7':
                            primaryAnatomicRegionCodeValue = "T-54510";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right second molar tooth";
                            break;
                        case '8':
                            primaryAnatomicRegionCodeValue = "T-54520";
                            primaryAnatomicRegionCodeMeaning = "Mandibular right third molar tooth";
                            break;
                    }
                    break;
                // Quadrants 5 to 8 hold deciduous teeth and list only positions 1 to 5.
                case '5':
                    switch (type[1])
                    {
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54610";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary right central incisor tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54620";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary right lateral incisor tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54630";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary right canine tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54640";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary right first molar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54650";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary right second molar tooth";
                            break;
                    }
                    break;
                case '6':
                    switch (type[1])
                    {
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54660";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary left central incisor tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54670";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary left lateral incisor tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54680";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary left canine tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54690";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary left first molar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54700";
                            primaryAnatomicRegionCodeMeaning = "Deciduous maxillary left second molar tooth";
                            break;
                    }
                    break;
                // Quadrant 7 (deciduous mandibular left) uses T-54760 to T-54800, while quadrant 8
                // below uses T-54710 to T-54750, so the codes do not rise with the quadrant
                // number; keep each code paired with its meaning when editing.
                case '7':
                    switch (type[1])
                    {
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54760";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular left central incisor tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54770";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular left lateral incisor tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54780";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular left canine tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54790";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular left first molar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54800";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular left second molar tooth";
                            break;
                    }
                    break;
                case '8':
                    switch (type[1])
                    {
                        case '1':
                            primaryAnatomicRegionCodeValue = "T-54710";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular right central incisor tooth";
                            break;
                        case '2':
                            primaryAnatomicRegionCodeValue = "T-54720";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular right lateral incisor tooth";
                            break;
                        case '3':
                            primaryAnatomicRegionCodeValue = "T-54730";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular right canine tooth";
                            break;
                        case '4':
                            primaryAnatomicRegionCodeValue = "T-54740";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular right first molar tooth";
                            break;
                        case '5':
                            primaryAnatomicRegionCodeValue = "T-54750";
                            primaryAnatomicRegionCodeMeaning = "Deciduous mandibular right second molar tooth";
                            break;
                    }
                    break;
            }

            // Same item shape as the region sequence, and it may carry an empty code and meaning
            // as described above.
            var keyValues = new List<DicomTag>
            {
                CreateDicomTag("CodeValue", primaryAnatomicRegionCodeValue),
                CreateDicomTag("CodingSchemeDesignator", "SNM3"),
                CreateDicomTag("CodeMeaning", primaryAnatomicRegionCodeMeaning),
            };

            dicomWriter.SetDcmSequence(0x0008, 0x2228, 0, keyValues.ToArray());
        }

        /// <summary>
        /// Builds one key-value entry for a sequence item; the key is an attribute keyword such as
        /// CodeValue.
        /// </summary>
        private static DicomTag CreateDicomTag(string key, string value)
        {
            var dt = new DicomTag();
            dt.key = key;
            dt.value = value;
            return dt;
        }

        /// <summary>
        /// Sets the DICOM tags for the measures macro matching the raster image source
        /// </summary>
        /// <param name="dicomWriter">Encoder for saving a media to a DICOM file</param>
        /// <param name="rasterImageModel">Raster image model containing image source</param>
        private static void SetMeasuresMacroAttributes(this DicomWriter dicomWriter, IRasterImageModel rasterImageModel)
        {
            // Spacing is written only when both physical sizes are known; if either is missing,
            // neither spacing tag is set.
            var header = rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;
            if (!header.PhysicalPixelSizeY.HasValue || !header.PhysicalPixelSizeX.HasValue)
                return;

            // Y comes before X, that is row spacing before column spacing; a pixel 0.1 high and
            // 0.2 wide gives [0.1, 0.2].
            double[] value = { header.PhysicalPixelSizeY.Value, header.PhysicalPixelSizeX.Value };
            // Colour images get PixelSpacing and all other formats get ImagerPixelSpacing,
            // following the same Bgr24 test used for the pixel data.
            if (header.Format == PixelFormats.Bgr24)
            {
                dicomWriter.DicomImaging.PixelSpacing = value;
            }
            else
            {
                dicomWriter.DicomImaging.ImagerPixelSpacing = value;
            }
        }
    }
}
