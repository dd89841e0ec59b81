/*
 * Builds FreeImage bitmaps from raw pixel buffers and prepares them for saving. One method wraps
 * the pixel bytes using the width, height, stride and format from a header, then sets a resolution
 * derived from the physical pixel size. An extension turns a text-valued TIFF tag into a native
 * FreeImage tag and attaches it to the bitmap's EXIF main metadata. Another extension flips or
 * rotates the bitmap so that an image stored with a given orientation ends up top-left. The
 * methods share no state and each works only on the bitmap passed in.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using FreeImageAPI;
using FreeImageAPI.Metadata;
using ImageMetadata = FreeImageAPI.Metadata.ImageMetadata;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.MediaFileIO;

/// <summary>
/// Utility for writing a media file.
/// </summary>
public static class FreeImageWriter
{
    /// <summary>
    /// Write image data to a <see cref="FreeImageBitmap"/>.
    /// </summary>
    /// <param name="pixelData">Raw data containing pixel data.</param>
    /// <param name="rasterImageHeader">Header containing information regarding the layout of the <see cref="pixelData"/>.</param>
    public static FreeImageBitmap SetRasterImageDataAndHeader(byte[] pixelData, RasterImageHeader rasterImageHeader)
    {
        // The bitmap is laid out from the header's stride and bit depth. At 16 bits per pixel it
        // becomes a FIT_UINT16 image of one 16-bit sample per pixel; any other depth becomes a
        // standard FIT_BITMAP.
        var bitmap = new FreeImageBitmap(
            rasterImageHeader.PixelWidth,
            rasterImageHeader.PixelHeight,
            rasterImageHeader.Stride,
            rasterImageHeader.Format.BitsPerPixel,
            rasterImageHeader.Format.BitsPerPixel == 16 ? FREE_IMAGE_TYPE.FIT_UINT16 : FREE_IMAGE_TYPE.FIT_BITMAP,
            pixelData);

        // When the header has no physical pixel size, 1 mm per pixel is assumed and converted, so
        // the bitmap always gets a resolution.
        var resX = UnitMath.ConvertMmPerPixelToDpi(rasterImageHeader.PhysicalPixelSizeX ?? 1);
        var resY = UnitMath.ConvertMmPerPixelToDpi(rasterImageHeader.PhysicalPixelSizeY ?? 1);
        bitmap.SetResolution((float)resX, (float)resY);

        return bitmap;
    }

    /// <summary>
    /// Set tag on <see cref="bitmap"/>.
    /// </summary>
    /// <param name="bitmap">Bitmap to set the tag on.</param>
    /// <param name="freeImageTiffTag">Tag to add to <see cref="bitmap"/>.</param>
    public static bool SetTiffTag(this FreeImageBitmap bitmap, FreeImageTiffTag freeImageTiffTag)
    {
        // Stays false unless every tag setter succeeds and the metadata accepts the tag.
        var success = false;

        var tag = FreeImage.CreateTag();

        var keySet = FreeImage.SetTagKey(tag, freeImageTiffTag.TagKey);

        // A count of 1 holds for the scalar and rational cases; the text case overwrites it with
        // its byte count.
        var countSet = FreeImage.SetTagCount(tag, 1);
        var idSet = FreeImage.SetTagID(tag, freeImageTiffTag.TagID);

        byte[] bytes = null;
        bool lengthSet = false;
        bool typeSet = false;

        // Each case parses TagValue into its type and serializes it to bytes with BitConverter, so
        // the bytes are in the machine's byte order.
        switch (freeImageTiffTag.TagType)
        {
            case FreeImageTiffTag.FI_TagType.FreeImage_Byte:
                lengthSet = FreeImage.SetTagLength(tag, 1);
                // byte.Parse, like the other integer cases, throws on text that is not a number or
                // is out of range, so those failures escape this method rather than returning
                // false.
                byte byt = byte.Parse(freeImageTiffTag.TagValue);
                typeSet = FreeImage.SetTagType(tag, byt.GetType() == typeof(byte) ? FREE_IMAGE_MDTYPE.FIDT_BYTE : FREE_IMAGE_MDTYPE.FIDT_SBYTE);
                bytes = BitConverter.GetBytes(byt);
                break;

            case FreeImageTiffTag.FI_TagType.FreeImage_SByte:
                lengthSet = FreeImage.SetTagLength(tag, 2);
                sbyte sbyt = sbyte.Parse(freeImageTiffTag.TagValue);
                typeSet = FreeImage.SetTagType(tag, sbyt.GetType() == typeof(byte) ? FREE_IMAGE_MDTYPE.FIDT_BYTE : FREE_IMAGE_MDTYPE.FIDT_SBYTE);
                bytes = BitConverter.GetBytes(sbyt);
                break;

            case FreeImageTiffTag.FI_TagType.FreeImage_Short:
                lengthSet = FreeImage.SetTagLength(tag, 2);
                ushort sht = ushort.Parse(freeImageTiffTag.TagValue);
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_SHORT);
                bytes = BitConverter.GetBytes(sht);
                break;

            case FreeImageTiffTag.FI_TagType.FreeImage_SShort:
                lengthSet = FreeImage.SetTagLength(tag, 2);
                short ssht = short.Parse(freeImageTiffTag.TagValue);
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_SSHORT);
                bytes = BitConverter.GetBytes(ssht);
                break;

            case FreeImageTiffTag.FI_TagType.FreeImage_Long:
                lengthSet = FreeImage.SetTagLength(tag, 4);
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_LONG);
                uint lon = uint.Parse(freeImageTiffTag.TagValue);
                bytes = BitConverter.GetBytes(lon);
                break;

            case FreeImageTiffTag.FI_TagType.FreeImage_SLong:
                lengthSet = FreeImage.SetTagLength(tag, 4);
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_SLONG);
                int slon = int.Parse(freeImageTiffTag.TagValue);
                bytes = BitConverter.GetBytes(slon);
                break;

            case FreeImageTiffTag.FI_TagType.FreeImage_Rational:
                // The value must have the form "numerator/denominator", for example "72/1". Any
                // other shape leaves bytes null, so the method returns false.
                string[] strNums = freeImageTiffTag.TagValue.Split('/');
                if (strNums.Length != 2) break;

                // AllowDecimalPoint accepts "72.0" as 72, but "72.5" fails to parse because its
                // fractional part is not zero.
                if (!uint.TryParse(strNums[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var num)) break;
                if (!uint.TryParse(strNums[1], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var dum)) break;

                var rational = new FIURational(num, dum);

                lengthSet = FreeImage.SetTagLength(tag, 8);
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_RATIONAL);

                // The 8-byte value is the numerator's bytes followed by the denominator's bytes,
                // matching the length set above.
                bytes = new List<byte>(BitConverter.GetBytes(rational.Numerator)) { } // start as list for faster adding
                       .Concat(BitConverter.GetBytes(rational.Denominator)) // combine arrays into one list.
                       .ToArray(); // format to needed type.

                break;

            // The signed case parses and stores its values like the unsigned one, but as signed values.
            case FreeImageTiffTag.FI_TagType.FreeImage_SRational:
                string[] strSNums = freeImageTiffTag.TagValue.Split('/');
                if (strSNums.Length != 2) break;

                // Leading signs are allowed, so "-1/3" parses to a numerator of -1 and a
                // denominator of 3.
                if (!int.TryParse(strSNums[0], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var snum)) break;
                if (!int.TryParse(strSNums[1], NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var sdum)) break;

                var sRational = new FIRational(snum, sdum);

                lengthSet = FreeImage.SetTagLength(tag, 8);
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_SRATIONAL);

                bytes = new List<byte>(BitConverter.GetBytes(sRational.Numerator)) // start as list for faster adding
                       .Concat(BitConverter.GetBytes(sRational.Denominator)) // combine arrays into one list.
                       .ToArray(); // format to needed type.
                break;

            default:
                // The buffer is one byte longer than the encoded text, and that last byte stays
                // zero as a terminator. For "abc" in a one-byte-per-character encoding, this gives
                // a 4-byte buffer with a length and count of 4.
                byte[] valueBytes = new byte[System.Convert.ToInt32(EncodingHelper.GetCurrentEncoding().GetByteCount(freeImageTiffTag.TagValue) + 1)];

                lengthSet = FreeImage.SetTagLength(tag, System.Convert.ToUInt32(EncodingHelper.GetCurrentEncoding().GetByteCount(freeImageTiffTag.TagValue) + 1));
                countSet = FreeImage.SetTagCount(tag, System.Convert.ToUInt32(EncodingHelper.GetCurrentEncoding().GetByteCount(freeImageTiffTag.TagValue) + 1));
                typeSet = FreeImage.SetTagType(tag, FREE_IMAGE_MDTYPE.FIDT_ASCII);

                Buffer.BlockCopy(EncodingHelper.GetCurrentEncoding().GetBytes(freeImageTiffTag.TagValue), 0, valueBytes, 0, System.Convert.ToInt32(EncodingHelper.GetCurrentEncoding().GetByteCount(freeImageTiffTag.TagValue)));

                bytes = valueBytes;
                break;
        }

        // bytes is null only when a rational value failed to parse. In that case SetTagValue is
        // skipped and the tag is not added.
        var valueSet = bytes != null && FreeImage.SetTagValue(tag, bytes);

        // The tag is attached only if every setter reported success. A partly built tag is
        // discarded instead.
        if (countSet &&
            idSet &&
            lengthSet &&
            typeSet &&
            valueSet &&
            keySet)
        {
            var md = bitmap.Metadata;

            // AddTag's result decides success, so a tag that the metadata rejects also yields
            // false.
            if (md.AddTag(new MetadataTag(tag, FREE_IMAGE_MDMODEL.FIMD_EXIF_MAIN)))
            {
                success = true;
            }
        }

        // The native tag is deleted on every path before returning, whether or not it was added.
        FreeImage.DeleteTag(tag);

        return success;
    }

    /// <summary>
    /// Set image orientation
    /// </summary>
    /// <param name="bitmap">Image to rotate</param>
    /// <param name="orientation">Orientation currently present</param>
    public static void SetImageOrientationToTopLeft(this FreeImageBitmap bitmap, ImageOrientation orientation)
    {
        switch (orientation)
        {
            case ImageOrientation.TopLeft:
            // Undefined is treated like TopLeft, so the bitmap is left unchanged.
            case ImageOrientation.Undefined:
                break;

            case ImageOrientation.TopRight:
                bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                break;

            case ImageOrientation.BottomLeft:
                // Rotating 180 degrees and then flipping horizontally amounts to a vertical flip.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                break;

            case ImageOrientation.BottomRight:
                // A horizontal flip followed by Rotate180FlipX cancels the two flips, so the net
                // effect is a 180-degree rotation.
                bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                break;
        }
    }
}
