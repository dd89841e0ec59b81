// Stand-in for FreeImage.NET (FreeImageAPI): the enums, the tag handles and the static calls that the code makes.
// Real: format detection from a stream's first bytes, building a metadata tag field by field. IsAvailable is
// always true, since this stand-in needs no native library.
using System;
using System.IO;

namespace FreeImageAPI
{
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1, FIF_BMP = 0, FIF_JPEG = 2, FIF_PNG = 13, FIF_TIFF = 18, FIF_GIF = 25, FIF_J2K = 30, FIF_JP2 = 31
    }

    public enum FREE_IMAGE_TYPE
    {
        FIT_UNKNOWN, FIT_BITMAP, FIT_UINT16, FIT_INT16, FIT_UINT32, FIT_INT32, FIT_FLOAT, FIT_DOUBLE, FIT_COMPLEX,
        FIT_RGB16, FIT_RGBA16, FIT_RGBF, FIT_RGBAF
    }

    [Flags]
    public enum FREE_IMAGE_COLOR_DEPTH
    {
        FICD_AUTO = 0, FICD_08_BPP = 8, FICD_24_BPP = 24, FICD_FORCE_GREYSCALE = 0x100
    }

    public enum FREE_IMAGE_COLOR_TYPE
    {
        FIC_MINISWHITE, FIC_MINISBLACK, FIC_RGB, FIC_PALETTE, FIC_RGBALPHA, FIC_CMYK
    }

    public enum FREE_IMAGE_FILTER
    {
        FILTER_BOX, FILTER_BICUBIC, FILTER_BILINEAR, FILTER_BSPLINE, FILTER_CATMULLROM, FILTER_LANCZOS3
    }

    public enum FREE_IMAGE_MDMODEL
    {
        FIMD_NODATA = -1, FIMD_COMMENTS, FIMD_EXIF_MAIN, FIMD_EXIF_EXIF, FIMD_EXIF_GPS
    }

    /// <summary>The TIFF field types, under the numbers that TIFF gives them.</summary>
    public enum FREE_IMAGE_MDTYPE : ushort
    {
        FIDT_NOTYPE, FIDT_BYTE, FIDT_ASCII, FIDT_SHORT, FIDT_LONG, FIDT_RATIONAL, FIDT_SBYTE, FIDT_UNDEFINED,
        FIDT_SSHORT, FIDT_SLONG, FIDT_SRATIONAL, FIDT_FLOAT, FIDT_DOUBLE
    }

    public enum FREE_IMAGE_PHOTOMETRIC
    {
        FIPI_MINISWHITE, FIPI_MINISBLACK, FIPI_RGB, FIPI_PALETTE
    }

    [Flags]
    public enum FREE_IMAGE_SAVE_FLAGS
    {
        DEFAULT = 0, TIFF_NONE = 0x0800
    }

    public struct FIRational
    {
        public FIRational(int numerator, int denominator) { Numerator = numerator; Denominator = denominator; }
        public int Numerator { get; }
        public int Denominator { get; }
    }

    public struct FIURational
    {
        public FIURational(uint numerator, uint denominator) { Numerator = numerator; Denominator = denominator; }
        public uint Numerator { get; }
        public uint Denominator { get; }
    }

    /// <summary>A tag under construction; FreeImage hands it out as a handle.</summary>
    public struct FITAG
    {
        internal TagData Data;
    }

    internal sealed class TagData
    {
        public string Key;
        public ushort ID;
        public FREE_IMAGE_MDTYPE Type;
        public uint Count;
        public uint Length;
        public byte[] Value;
    }

    public delegate void OutputMessageFunction(FREE_IMAGE_FORMAT fif, string message);

    public static class FreeImageEngine
    {
        /// <summary>Raised with the decoder's message when a file loads with errors.</summary>
        public static event OutputMessageFunction Message;

        internal static void Report(FREE_IMAGE_FORMAT fif, string message) => Message?.Invoke(fif, message);
    }

    public static class FreeImage
    {
        public static bool IsAvailable() => true;

        /// <summary>Reads the format from the stream's first bytes and puts the stream back where it was.</summary>
        public static FREE_IMAGE_FORMAT GetFileTypeFromStream(Stream stream)
        {
            var start = stream.Position;
            var head = new byte[12];
            var read = 0;
            int n;
            while (read < head.Length && (n = stream.Read(head, read, head.Length - read)) > 0) read += n;
            stream.Position = start;
            return GetFileType(head, read);
        }

        internal static FREE_IMAGE_FORMAT GetFileType(byte[] h, int length)
        {
            bool Starts(params byte[] magic)
            {
                if (length < magic.Length) return false;
                for (var i = 0; i < magic.Length; i++) if (h[i] != magic[i]) return false;
                return true;
            }
            if (Starts(0x49, 0x49, 0x2A, 0x00) || Starts(0x4D, 0x4D, 0x00, 0x2A)) return FREE_IMAGE_FORMAT.FIF_TIFF;
            if (Starts(0x42, 0x4D)) return FREE_IMAGE_FORMAT.FIF_BMP;
            if (Starts(0xFF, 0xD8, 0xFF)) return FREE_IMAGE_FORMAT.FIF_JPEG;
            if (Starts(0x89, 0x50, 0x4E, 0x47)) return FREE_IMAGE_FORMAT.FIF_PNG;
            if (Starts(0x47, 0x49, 0x46, 0x38)) return FREE_IMAGE_FORMAT.FIF_GIF;
            if (Starts(0x00, 0x00, 0x00, 0x0C, 0x6A, 0x50, 0x20, 0x20)) return FREE_IMAGE_FORMAT.FIF_JP2;
            if (Starts(0xFF, 0x4F, 0xFF, 0x51)) return FREE_IMAGE_FORMAT.FIF_J2K;
            return FREE_IMAGE_FORMAT.FIF_UNKNOWN;
        }

        public static FITAG CreateTag() => new FITAG { Data = new TagData() };

        public static void DeleteTag(FITAG tag)
        {
            if (tag.Data != null) tag.Data.Value = null;
        }

        public static bool SetTagKey(FITAG tag, string key) => Set(tag, d => d.Key = key, key != null);
        public static bool SetTagID(FITAG tag, ushort id) => Set(tag, d => d.ID = id, true);
        public static bool SetTagType(FITAG tag, FREE_IMAGE_MDTYPE type) => Set(tag, d => d.Type = type, true);
        public static bool SetTagCount(FITAG tag, uint count) => Set(tag, d => d.Count = count, true);
        public static bool SetTagLength(FITAG tag, uint length) => Set(tag, d => d.Length = length, true);

        /// <summary>Takes the value's bytes; set the length first, since that many bytes are kept.</summary>
        public static bool SetTagValue(FITAG tag, byte[] value)
        {
            if (tag.Data == null || value == null || value.Length < tag.Data.Length) return false;
            tag.Data.Value = new byte[tag.Data.Length];
            Array.Copy(value, tag.Data.Value, tag.Data.Length);
            return true;
        }

        private static bool Set(FITAG tag, Action<TagData> set, bool valid)
        {
            if (tag.Data == null || !valid) return false;
            set(tag.Data);
            return true;
        }
    }
}
