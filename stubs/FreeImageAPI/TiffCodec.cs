// Stand-in part of FreeImage.NET: TIFF reading and writing on LibTiff.Net (BitMiracle.LibTiff.NET). Real: 8-bit
// grey, palette and min-is-white, 16-bit grey, 8-bit RGB and RGBA are read as they are stored, every other kind
// (tiles, separate planes, CMYK, JPEG in YCbCr ...) through LibTiff's RGBA reader as 32 bit; the first
// directory's tags become FIMD_EXIF_MAIN metadata. Saving writes one uncompressed strip before the directory,
// with the resolution in dots per inch and the metadata tags that the image layout does not itself fix.
// LibTiff errors while loading reach FreeImageEngine.Message, as FreeImage reports them; warnings do not.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BitMiracle.LibTiff.Classic;
using FreeImageAPI.Metadata;

namespace FreeImageAPI
{
    internal static class TiffCodec
    {
        /// <summary>Tags that the image layout fixes when saving: the metadata does not set them.</summary>
        private static readonly HashSet<int> Layout = new HashSet<int> { 254, 256, 257, 258, 259, 262, 273, 277, 278, 279, 282, 283, 284, 296, 320, 338, 339 };

        /// <summary>TIFF's names of its tags, which are the metadata keys; 65001 is the name the code gives its private tag.</summary>
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>
        {
            {254, "NewSubfileType"}, {255, "SubfileType"}, {256, "ImageWidth"}, {257, "ImageLength"}, {258, "BitsPerSample"},
            {259, "Compression"}, {262, "PhotometricInterpretation"}, {263, "Threshholding"}, {266, "FillOrder"},
            {269, "DocumentName"}, {270, "ImageDescription"}, {271, "Make"}, {272, "Model"}, {273, "StripOffsets"},
            {274, "Orientation"}, {277, "SamplesPerPixel"}, {278, "RowsPerStrip"}, {279, "StripByteCounts"},
            {280, "MinSampleValue"}, {281, "MaxSampleValue"}, {282, "XResolution"}, {283, "YResolution"},
            {284, "PlanarConfiguration"}, {285, "PageName"}, {286, "XPosition"}, {287, "YPosition"}, {296, "ResolutionUnit"},
            {297, "PageNumber"}, {305, "Software"}, {306, "DateTime"}, {315, "Artist"}, {316, "HostComputer"},
            {317, "Predictor"}, {320, "ColorMap"}, {322, "TileWidth"}, {323, "TileLength"}, {324, "TileOffsets"},
            {325, "TileByteCounts"}, {338, "ExtraSamples"}, {339, "SampleFormat"}, {33432, "Copyright"},
            {65001, "EvvovikPrivateTag"}
        };

        private static readonly int[] TypeSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

        private sealed class Recorder : TiffErrorHandler
        {
            public readonly StringBuilder Errors = new StringBuilder();
            public override void ErrorHandler(Tiff tif, string method, string format, params object[] args) => Errors.AppendLine(string.Format(format, args));
            public override void ErrorHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args) => Errors.AppendLine(string.Format(format, args));
            public override void WarningHandler(Tiff tif, string method, string format, params object[] args) { }
            public override void WarningHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args) { }
        }

        public static void Load(FreeImageBitmap bitmap, byte[] data)
        {
            var recorder = new Recorder();
            var previous = Tiff.SetErrorHandler(recorder);
            try
            {
                using (var tiff = Tiff.ClientOpen("in-memory", "r", new MemoryStream(data), new TiffStream()))
                {
                    if (tiff == null) throw new BadImageFormatException("Unable to load the TIFF image: " + recorder.Errors);
                    LoadPixels(bitmap, tiff, recorder);
                    var unit = tiff.GetFieldDefaulted(TiffTag.RESOLUTIONUNIT)[0].ToInt();
                    var x = tiff.GetField(TiffTag.XRESOLUTION);
                    var y = tiff.GetField(TiffTag.YRESOLUTION);
                    if (x != null && y != null)
                    {
                        var perInch = unit == 3 ? 2.54f : 1f;
                        bitmap.SetResolution(x[0].ToFloat() * perInch, y[0].ToFloat() * perInch);
                    }
                }
            }
            finally
            {
                Tiff.SetErrorHandler(previous);
            }
            ReadTags(bitmap.Metadata, data);
            if (recorder.Errors.Length > 0) FreeImageEngine.Report(FREE_IMAGE_FORMAT.FIF_TIFF, recorder.Errors.ToString());
        }

        private static void LoadPixels(FreeImageBitmap bitmap, Tiff tiff, Recorder recorder)
        {
            var width = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
            var height = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
            var bps = tiff.GetFieldDefaulted(TiffTag.BITSPERSAMPLE)[0].ToInt();
            var spp = tiff.GetFieldDefaulted(TiffTag.SAMPLESPERPIXEL)[0].ToInt();
            var planar = (PlanarConfig)tiff.GetFieldDefaulted(TiffTag.PLANARCONFIG)[0].ToInt();
            var format = (SampleFormat)tiff.GetFieldDefaulted(TiffTag.SAMPLEFORMAT)[0].ToInt();
            var photometricField = tiff.GetField(TiffTag.PHOTOMETRIC);
            var photometric = photometricField == null ? Photometric.MINISBLACK : (Photometric)photometricField[0].ToInt();

            var grey = spp == 1 && (photometric == Photometric.MINISBLACK || photometric == Photometric.MINISWHITE) && (bps == 8 || bps == 16);
            var palette = spp == 1 && photometric == Photometric.PALETTE && bps == 8;
            var colour = photometric == Photometric.RGB && bps == 8 && (spp == 3 || spp == 4);
            if (tiff.IsTiled() || planar != PlanarConfig.CONTIG || !(grey || palette || colour))
            {
                bitmap.Allocate(width, height, 32, FREE_IMAGE_TYPE.FIT_BITMAP, null);
                var raster = new int[width * height];
                if (!tiff.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT))
                    recorder.Errors.AppendLine("The TIFF image data could not be read");
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                    {
                        var abgr = raster[y * width + x];
                        var at = bitmap.RowOffset(y) + 4 * x;
                        bitmap.Data[at] = (byte)(abgr >> 16);
                        bitmap.Data[at + 1] = (byte)(abgr >> 8);
                        bitmap.Data[at + 2] = (byte)abgr;
                        bitmap.Data[at + 3] = (byte)(abgr >> 24);
                    }
                return;
            }

            uint[] colours = null;
            if (palette)
            {
                var map = tiff.GetField(TiffTag.COLORMAP);
                short[] r = map[0].ToShortArray(), g = map[1].ToShortArray(), b = map[2].ToShortArray();
                colours = new uint[256];
                for (var i = 0; i < 256 && i < r.Length; i++)
                    colours[i] = 0xFF000000u | (uint)(((ushort)r[i] >> 8) << 16 | ((ushort)g[i] >> 8) << 8 | ((ushort)b[i] >> 8));
            }
            else if (grey && bps == 8 && photometric == Photometric.MINISWHITE)
            {
                colours = new uint[256];
                for (var i = 0; i < 256; i++) colours[i] = FreeImageBitmap.Grey((byte)(255 - i));
            }
            var type = bps == 16 ? (format == SampleFormat.INT ? FREE_IMAGE_TYPE.FIT_INT16 : FREE_IMAGE_TYPE.FIT_UINT16) : FREE_IMAGE_TYPE.FIT_BITMAP;
            bitmap.Allocate(width, height, spp * bps, type, colours);
            var line = new byte[tiff.ScanlineSize()];
            var rowBytes = width * spp * bps / 8;
            for (var y = 0; y < height; y++)
            {
                if (!tiff.ReadScanline(line, y))
                {
                    recorder.Errors.AppendLine("The TIFF image data could not be read at row " + y);
                    break;
                }
                var at = bitmap.RowOffset(y);
                Buffer.BlockCopy(line, 0, bitmap.Data, at, rowBytes);
                if (colour) SwapRedBlue(bitmap.Data, at, width, spp);
            }
        }

        private static void SwapRedBlue(byte[] data, int at, int width, int spp)
        {
            for (var x = 0; x < width; x++, at += spp)
            {
                var red = data[at];
                data[at] = data[at + 2];
                data[at + 2] = red;
            }
        }

        /// <summary>The first directory's entries as metadata, their values turned into little-endian bytes.</summary>
        private static void ReadTags(ImageMetadata metadata, byte[] data)
        {
            var little = data[0] == 0x49;
            uint U(long at, int size)
            {
                uint v = 0;
                for (var i = 0; i < size; i++) v |= (uint)data[at + (little ? i : size - 1 - i)] << (8 * i);
                return v;
            }
            var ifd = U(4, 4);
            if (ifd + 2 > data.Length) return;
            var count = U(ifd, 2);
            for (var n = 0; n < count; n++)
            {
                var entry = ifd + 2 + 12L * n;
                if (entry + 12 > data.Length) break;
                var tag = (ushort)U(entry, 2);
                var type = (int)U(entry + 2, 2);
                var values = U(entry + 4, 4);
                if (type <= 0 || type >= TypeSizes.Length) continue;
                var unit = type == 5 || type == 10 ? 4 : TypeSizes[type];
                var length = (long)TypeSizes[type] * values;
                var start = length <= 4 ? entry + 8 : U(entry + 8, 4);
                if (start + length > data.Length) continue;
                var bytes = new byte[length];
                for (var i = 0; i < length; i += unit)
                    for (var k = 0; k < unit; k++)
                        bytes[i + k] = data[start + i + (little ? k : unit - 1 - k)];
                Names.TryGetValue(tag, out var key);
                metadata.AddTag(new MetadataTag(FREE_IMAGE_MDMODEL.FIMD_EXIF_MAIN, tag, key ?? "Tag" + tag, (FREE_IMAGE_MDTYPE)type, values, bytes));
            }
        }

        public static void Save(FreeImageBitmap bitmap, Stream stream)
        {
            var output = new MemoryStream();
            using (var tiff = Tiff.ClientOpen("in-memory", "w", output, new TiffStream()))
            {
                var colourType = bitmap.ColorType;
                var spp = bitmap.ColorDepth == 16 ? 1 : bitmap.ColorDepth / 8;
                tiff.SetField(TiffTag.IMAGEWIDTH, bitmap.Width);
                tiff.SetField(TiffTag.IMAGELENGTH, bitmap.Height);
                tiff.SetField(TiffTag.BITSPERSAMPLE, bitmap.ColorDepth == 16 ? 16 : 8);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, spp);
                tiff.SetField(TiffTag.COMPRESSION, Compression.NONE);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.ROWSPERSTRIP, bitmap.Height);
                tiff.SetField(TiffTag.XRESOLUTION, bitmap.HorizontalResolution);
                tiff.SetField(TiffTag.YRESOLUTION, bitmap.VerticalResolution);
                tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                if (bitmap.ImageType == FREE_IMAGE_TYPE.FIT_INT16) tiff.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.INT);
                if (spp == 4) tiff.SetField(TiffTag.EXTRASAMPLES, 1, new[] { (short)ExtraSample.UNASSALPHA });
                if (spp >= 3) tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                else if (colourType == FREE_IMAGE_COLOR_TYPE.FIC_MINISWHITE) tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                else if (colourType == FREE_IMAGE_COLOR_TYPE.FIC_PALETTE)
                {
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.PALETTE);
                    short[] r = new short[256], g = new short[256], b = new short[256];
                    for (var i = 0; i < 256; i++)
                    {
                        var c = bitmap.Palette[i];
                        r[i] = (short)(((c >> 16) & 0xFF) * 257);
                        g[i] = (short)(((c >> 8) & 0xFF) * 257);
                        b[i] = (short)((c & 0xFF) * 257);
                    }
                    tiff.SetField(TiffTag.COLORMAP, r, g, b);
                }
                else tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);

                foreach (var tag in bitmap.Metadata.Tags(FREE_IMAGE_MDMODEL.FIMD_EXIF_MAIN))
                    if (!Layout.Contains(tag.ID)) WriteTag(tiff, tag);

                var rowBytes = bitmap.Width * bitmap.ColorDepth / 8;
                var row = new byte[rowBytes];
                for (var y = 0; y < bitmap.Height; y++)
                {
                    Buffer.BlockCopy(bitmap.Data, bitmap.RowOffset(y), row, 0, rowBytes);
                    if (spp >= 3) SwapRedBlue(row, 0, bitmap.Width, spp);
                    if (!tiff.WriteScanline(row, y)) throw new IOException("The TIFF image could not be written");
                }
            }
            var bytes = output.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteTag(Tiff tiff, MetadataTag tag)
        {
            var id = (TiffTag)tag.ID;
            var type = (TiffType)(int)tag.Type;
            var ascii = tag.Type == FREE_IMAGE_MDTYPE.FIDT_ASCII;
            var values = tag.Value as Array;
            var single = ascii || (values != null && values.Length == 1);
            var known = tiff.FindFieldInfo(id, ascii ? TiffType.ASCII : TiffType.ANY);
            if (known == null)
            {
                short count = (short)(single ? (ascii ? -1 : 1) : -1);
                tiff.MergeFieldInfo(new[] { new TiffFieldInfo(id, count, count, type, FieldBit.Custom, true, !single, tag.Key) }, 1);
            }
            if (ascii) tiff.SetField(id, (string)tag.Value);
            else if (values == null || values.Length == 0) return;
            else if (tag.Value is FIURational[] rationals) SetValues(tiff, id, single, Array.ConvertAll(rationals, q => q.Denominator == 0 ? 0f : (float)q.Numerator / q.Denominator));
            else if (tag.Value is FIRational[] signed) SetValues(tiff, id, single, Array.ConvertAll(signed, q => q.Denominator == 0 ? 0f : (float)q.Numerator / q.Denominator));
            else if (tag.Value is char[] chars) SetValues(tiff, id, single, Array.ConvertAll(chars, c => (sbyte)c));
            else SetValues(tiff, id, single, values);
        }

        private static void SetValues(Tiff tiff, TiffTag id, bool single, Array values)
        {
            if (single) tiff.SetField(id, values.GetValue(0));
            else tiff.SetField(id, values.Length, values);
        }
    }
}
