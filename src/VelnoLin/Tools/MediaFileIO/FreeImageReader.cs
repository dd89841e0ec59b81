/*
 * Converts FreeImage bitmaps into a raw pixel buffer plus a RasterImageHeader, and reads their
 * EXIF/TIFF tags. LoadRasterImageDataAndHeader maps the bitmap's color type to a WPF pixel format
 * and converts to 24-bit color or grayscale. It then flips the rows and copies the pixel bytes
 * out, with the resolution given in millimetres per pixel. The JPEG-fix path instead decodes the
 * TIFF stream again through LibTiff.NET into a new 32-bit bitmap and passes that bitmap through
 * the same loader. The tag helpers read the EXIF main metadata model, turn each tag into a string
 * value and let callers look tags up by key, for example to recognise a vendor's TIFF.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using FreeImageAPI;
using FreeImageAPI.Metadata;
using ImageMetadata = FreeImageAPI.Metadata.ImageMetadata;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace VelnoLin.Tools.MediaFileIO
{
    public static class FreeImageReader
    {
        /// <summary>
        /// Returns a copy of the converted pixel bytes with a header giving width, height, mapped
        /// format, millimetre resolution and row pitch. The color conversion and flip below change
        /// the bitmap itself, so callers should not expect it unchanged afterwards.
        /// </summary>
        public static System.Tuple<byte[], RasterImageHeader> LoadRasterImageDataAndHeader(this FreeImageBitmap bitmap)
        {
            // These stay null unless the bitmap reports a positive DPI in both directions, so the
            // header then carries no resolution.
            double? horizontalResolutionMM = null;
            double? verticalResolutionMM = null;
            FREE_IMAGE_COLOR_DEPTH freeImagePixelFormat;
            int size;
            byte[] data;
            PixelFormat dstFormat;
            if (bitmap.HorizontalResolution > 0 && bitmap.VerticalResolution > 0)
            {
                // DPI becomes millimetres per pixel: 300 DPI gives 25.4 / 300, about 0.0847 mm.
                horizontalResolutionMM = 25.4 / bitmap.HorizontalResolution;
                verticalResolutionMM = 25.4 / bitmap.VerticalResolution;
            }

            // The format is mapped before the conversion below. It decides grayscale versus color,
            // is the format stored in the header, and throws for color types it does not know.
            dstFormat = bitmap.GetMappedPixelFormat();

            if (dstFormat.IsGrayScale())
            {
                freeImagePixelFormat = FREE_IMAGE_COLOR_DEPTH.FICD_FORCE_GREYSCALE;
            }
            else
            {
                freeImagePixelFormat = FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP;
            }

            // Palette and RGBA sources end up as 24-bit color, which drops alpha and expands
            // palette entries, matching the Bgr24 reported in the header.
            bitmap.ConvertColorDepth(freeImagePixelFormat);

            // Rotating by 180 degrees and then mirroring horizontally amounts to a vertical flip,
            // which reverses the order of the rows in the buffer.
            bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

            // Pitch counts the bytes of a whole row including any padding at its end. The copy
            // therefore covers every row with its padding, and the header passes the pitch on so
            // readers can step through rows.
            size = bitmap.Height * bitmap.Pitch;

            data = new byte[size];

            // The bytes are copied from unmanaged bitmap memory into the managed array, so the
            // data stays valid after the bitmap is disposed.
            System.Runtime.InteropServices.Marshal.Copy(bitmap.Bits, data, 0, size);

            var loadingHeader = new RasterImageHeader(bitmap.Width, bitmap.Height, dstFormat, horizontalResolutionMM, verticalResolutionMM, bitmap.Pitch);
            return System.Tuple.Create(data, loadingHeader);
        }

        /// <summary>
        /// Codes outside 1 to 4, including 0 for a missing tag, map to Undefined.
        /// </summary>
        public static ImageOrientation OrientationCodeToEnum(int orientationValue)
        {
            switch (orientationValue)
            {
                case 1:
                    return ImageOrientation.TopLeft;
                case 2:
                    return ImageOrientation.TopRight;
                case 3:
                    return ImageOrientation.BottomRight;
                case 4:
                    return ImageOrientation.BottomLeft;
                default:
                    return ImageOrientation.Undefined;
            }
        }

        public static ImageOrientation GetOrientation(this FreeImageBitmap bitmap)
        {
            // Returns 0 when the tag is absent, which becomes Undefined.
            return OrientationCodeToEnum(bitmap.GetTiffTagAsScalarType<short>("Orientation"));
        }

        public static System.Tuple<byte[], RasterImageHeader> LoadRasterImageDataAndHeaderWithJpgFix(this FreeImageBitmap bitmap, List<FreeImageTiffTag> tiffTags, System.IO.MemoryStream memoryStream)
        {
            // LibTiff reads the header from the stream's current position, so the stream is
            // rewound in case earlier decoding left it elsewhere.
            memoryStream.Position = 0;
            // The intermediate bitmap is disposed as soon as the loader has copied its bytes out.
            using (var intermediaryBitmap = FixJpegCompression(memoryStream))
            {
                return intermediaryBitmap.LoadRasterImageDataAndHeader();
            }
        }

        /// <summary>
        /// Decodes a TIFF from the stream with LibTiff.NET into a new 32-bit FreeImage bitmap,
        /// reducing it to 8 bits per pixel when the source has 8 bits per sample. Throws
        /// FenterixDecodeException on bad dimensions or a failed read, and the caller owns and must
        /// dispose the returned bitmap.
        /// </summary>
        public static FreeImageBitmap FixJpegCompression(MemoryStream ms)
        {
            byte[] bytes;
            int[] pixels;
            int width, height;
            int bitsPerSample;
            FreeImageBitmap temp;
            var errorHandler = new MyErrorHandler();
            // The handler only records that an error or warning was reported. The read below
            // checks HasError, so errors that LibTiff reports without failing the call still
            // abort.
            BitMiracle.LibTiff.Classic.Tiff.SetErrorHandler(errorHandler);

            var tiff = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("in-memory", "r", ms, new BitMiracle.LibTiff.Classic.TiffStream());
            width = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGEWIDTH)[0].ToInt();
            height = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGELENGTH)[0].ToInt();
            bitsPerSample = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE)[0].ToInt();

            // The byte buffer below needs four bytes per pixel within an int length, so the pixel
            // count is capped at int.MaxValue / 4. For example, 30000 x 20000 = 600,000,000
            // exceeds 536,870,911 and is rejected, and the long cast keeps the product itself from
            // overflowing.
            if (width <= 0 || height <= 0 || (long)width * height > int.MaxValue / 4)
            {
                throw new FenterixDecodeException("Invalid tiff image dimensions");
            }

            pixels = new int[width * height];

            // ReadRGBAImage fills one packed int per pixel whatever the source compression or
            // sample layout.
            if (!tiff.ReadRGBAImage(width, height, pixels) || errorHandler.HasError)
            {
                throw new FenterixDecodeException("Unable to load tiff file with LibTiff");
            }

            bytes = new byte[pixels.Length * 4];
            BitMiracle.LibTiff.Classic.Tiff.IntsToByteArray(pixels, 0, pixels.Length, bytes, 0);
            // LibTiff packs red in the lowest byte; FreeImage expects blue first, so red and blue
            // are exchanged in each pixel.
            for (int i = 0; i < bytes.Length; i += 4)
            {
                // Example: the bytes 10, 20, 30, 255 (red, green, blue, alpha) become 30, 20, 10,
                // 255.
                byte red = bytes[i];
                bytes[i] = bytes[i + 2];
                bytes[i + 2] = red;
            }
            // Rows are tightly packed at 4 * width bytes with 32 bits per pixel, matching the
            // buffer filled above.
            temp = new FreeImageBitmap(width, height, 4 * width, 32, FREE_IMAGE_TYPE.FIT_BITMAP, bytes);

            // This is a vertical flip of the row order, the same flip the loader applies again
            // when this bitmap passes through it.
            temp.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);

            // Only sources with 8 bits per sample are reduced; other depths stay 32-bit and are
            // mapped by the loader later.
            if (bitsPerSample == 8)
            {
                BitMiracle.LibTiff.Classic.Photometric photo = (BitMiracle.LibTiff.Classic.Photometric)tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.PHOTOMETRIC)[0].Value;
                // Grayscale photometric values get a forced grayscale 8-bit conversion, and other
                // 8-bit sources get a plain 8-bit conversion.
                if (photo == BitMiracle.LibTiff.Classic.Photometric.MINISBLACK || photo == BitMiracle.LibTiff.Classic.Photometric.MINISWHITE)
                {
                    temp.ConvertColorDepth(FREE_IMAGE_COLOR_DEPTH.FICD_FORCE_GREYSCALE | FREE_IMAGE_COLOR_DEPTH.FICD_08_BPP);
                }
                else
                {
                    temp.ConvertColorDepth(FREE_IMAGE_COLOR_DEPTH.FICD_08_BPP);
                }
            }

            return temp;
        }

        /// <summary>
        /// Only the palette, RGB, RGBA and min-is-black color types are accepted; any other color
        /// type throws FenterixInvalidDataException.
        /// </summary>
        public static PixelFormat GetMappedPixelFormat(this FreeImageBitmap bitmap)
        {
            PixelFormat destFormat;
            FREE_IMAGE_COLOR_TYPE srcFormat = bitmap.ColorType;

            if (srcFormat == FREE_IMAGE_COLOR_TYPE.FIC_PALETTE || srcFormat == FREE_IMAGE_COLOR_TYPE.FIC_RGBALPHA)
            {
                destFormat = PixelFormats.Bgr24;
            }
            else if (srcFormat == FREE_IMAGE_COLOR_TYPE.FIC_MINISBLACK)
            {
                // Min-is-black at exactly 16 bits maps to Gray16, and any other depth of this type
                // maps to Gray8.
                if (bitmap.ColorDepth == 16)
                {
                    destFormat = PixelFormats.Gray16;
                }
                else
                {
                    destFormat = PixelFormats.Gray8;
                }
            }
            else if (srcFormat == FREE_IMAGE_COLOR_TYPE.FIC_RGB)
            {
                destFormat = PixelFormats.Bgr24;
            }
            else
            {
                throw new FenterixInvalidDataException("Unknown ColorType: " + bitmap.ColorType.ToString());
            }

            return destFormat;
        }

        /// <summary>
        /// Accepts only the three formats that GetMappedPixelFormat can return; anything else
        /// throws rather than being treated as color.
        /// </summary>
        public static bool IsGrayScale(this PixelFormat pixelFormat)
        {
            if (pixelFormat == PixelFormats.Gray8)
            {
                return true;
            }
            else if (pixelFormat == PixelFormats.Gray16)
            {
                return true;
            }
            else if (pixelFormat == PixelFormats.Bgr24)
            {
                return false;
            }
            else
            {
                throw new FenterixInvalidDataException("Unknown PixelFormat " + pixelFormat.ToString());
            }
        }

        /// <summary>
        /// Returns the first element of the tag's array value, or default(T) (0 for numbers, null
        /// for references) when the tag is missing. The stored array must be exactly T[], or the
        /// cast throws InvalidCastException.
        /// </summary>
        public static T GetTiffTagAsScalarType<T>(this FreeImageBitmap bitmap, string key)
        {
            var empty = default(T);
            var tag = bitmap.GetTiffTag(key);
            if (tag != null)
            {
                return ((T[])tag.Value)[0];
            }
            return empty;
        }

        /// <summary>
        /// Builds one FreeImageTiffTag per tag in the EXIF main model, in the model's order, and
        /// returns an empty list when the bitmap has no such model. Numeric tags keep only their
        /// first value.
        /// </summary>
        public static List<FreeImageTiffTag> GetTiffTags(this FreeImageBitmap bitmap, byte[] bitmapAsBuffer, System.Text.Encoding encoding)
        {
            List<FreeImageTiffTag> tiffTags = new List<FreeImageTiffTag>();
            string value, key; 
            ushort isoID;
            FreeImageTiffTag.FI_TagType tagType;
            var rasterMetadata = bitmap.Metadata.List.Find(md => md.Model == FREE_IMAGE_MDMODEL.FIMD_EXIF_MAIN);
            
            if (rasterMetadata != null)
            {
                foreach (var tag in rasterMetadata.List)
                {
                    isoID = tag.ID;
                    key = tag.Key;

                    switch (tag.Type)
                    {
                        case FREE_IMAGE_MDTYPE.FIDT_BYTE:
                            // Invariant culture keeps the numbers free of locale-specific
                            // formatting.
                            value = ((byte[])tag.Value)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_Byte;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_SBYTE:
                            value = ((char[])tag.Value)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_SByte;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_SHORT:
                            value = ((ushort[])tag.Value)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_Short;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_SSHORT:
                            value = ((short[])tag.Value)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_SShort;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_LONG:
                            value = ((uint[])tag.Value)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_Long;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_SLONG:
                            value = ((int[])tag.Value)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_SLong;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_RATIONAL:
                            // Rationals are written as numerator and denominator without reducing
                            // the fraction, for example a resolution of 72/1.
                            value = ((FIURational[])tag.Value)[0].Numerator.ToString() + "/" + ((FIURational[])tag.Value)[0].Denominator.ToString();
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_Rational;
                            break;
                        case FREE_IMAGE_MDTYPE.FIDT_SRATIONAL:
                            var q = ((FIRational[])tag.Value)[0];
                            value = q.Numerator.ToString() + "/" + q.Denominator.ToString();
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_SRational;
                            break;
                        default:
                            // All remaining types, ASCII among them, are read as raw bytes from
                            // the file buffer and decoded with the given encoding. The text is
                            // then cut at the first NUL and stripped of control characters.
                            byte[] tagData = EvvovikTiffReader.GetTagData(bitmapAsBuffer, tag);
                            value = CleanString(encoding.GetString(tagData));
                            tagType = FreeImageTiffTag.FI_TagType.FreeImage_ASCII;
                            break;
                    }

                    tiffTags.Add(new FreeImageTiffTag(isoID, key, tagType, value));
                }
            }
            return tiffTags;
        }

        /// <summary>
        /// Cuts the text at the first NUL, then deletes every remaining character from U+0000 to
        /// U+001F. For "AB\tC\0xyz" the cut gives "AB\tC" and the removal gives "ABC".
        /// </summary>
        private static string CleanString(object tagValue)
        {
            var index = ((string)tagValue).IndexOf('\0');
            if (index != -1)
            {
                tagValue = ((string)tagValue).Remove(index);
            }

            // http://unicode-table.com/de/blocks/controll-characters/
            tagValue = System.Text.RegularExpressions.Regex.Replace((string)tagValue, "[\0-\u001F]", string.Empty);
            return (string)tagValue;
        }

        public static string GetTiffTagAsString(this List<FreeImageTiffTag> tiffTags, string key)
        {
            // Find gives the default tag when no tag has this key, so the answer is null.
            return tiffTags.Find(t => t.TagKey == key).TagValue;
        }

        /// <summary>
        /// Looks only in the EXIF main model and matches the key exactly. Returns null when the
        /// bitmap has no metadata, no such model or no tag with that key.
        /// </summary>
        public static MetadataTag GetTiffTag(this FreeImageBitmap bitmap, string key)
        {
            List<MetadataModel> models = null;

            if (bitmap.Metadata != null)
            {
                if (bitmap.Metadata.List != null)
                {
                    models = bitmap.Metadata.List;
                }
            }

            if (models != null)
            {
                var model = models.Find((md) => md.Model == FREE_IMAGE_MDMODEL.FIMD_EXIF_MAIN);
                if (model != null)
                {
                    return model.List.Find((md) => md.Key == key);
                }
            }
            return null;
        }

        public static bool IsEvvovikTiff(this List<FreeImageTiffTag> tiffTags)
        {
            // Make starting with EVVOVIK or DUERR, or Software starting with SIDEXIS,
            // case-insensitively, marks the image as this vendor's TIFF.
            if ((tiffTags.GetTiffTagAsString("Make") ?? string.Empty).ToUpperInvariant().StartsWith("EVVOVIK") || (tiffTags.GetTiffTagAsString("Make") ?? string.Empty).ToUpperInvariant().StartsWith("DUERR"))
            {
                return true;
            }

            // A missing tag counts as an empty string, so it never matches a prefix.
            if ((tiffTags.GetTiffTagAsString("Software") ?? string.Empty).ToUpperInvariant().StartsWith("SIDEXIS"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects LibTiff error and warning reports as flags; once a flag is set it stays true
        /// for the life of the instance. FixJpegCompression registers a new instance before each
        /// open.
        /// </summary>
        internal class MyErrorHandler : BitMiracle.LibTiff.Classic.TiffErrorHandler
        {
            private bool _HasError;
            private bool _HasWarning;

            public MyErrorHandler()
            {
                HasError = false;
                HasWarning = false;
            }

            public bool HasError
            {
                get { return _HasError; }
                private set { _HasError = value; }
            }

            public bool HasWarning
            {
                get { return _HasWarning; }
                private set { _HasWarning = value; }
            }

            /// <summary>
            /// Reports with or without client data only set the flag, and the method name, format
            /// and arguments are ignored.
            /// </summary>
            public override void ErrorHandler(BitMiracle.LibTiff.Classic.Tiff tif, string method, string format, params object[] args)
            {
                HasError = true;
            }

            public override void ErrorHandlerExt(BitMiracle.LibTiff.Classic.Tiff tif, object clientData, string method, string format, params object[] args)
            {
                HasError = true;
            }

            public override void WarningHandler(BitMiracle.LibTiff.Classic.Tiff tif, string method, string format, params object[] args)
            {
                HasWarning = true;
            }

            public override void WarningHandlerExt(BitMiracle.LibTiff.Classic.Tiff tif, object clientData, string method, string format, params object[] args)
            {
                HasWarning = true;
            }
        }
    }
}
