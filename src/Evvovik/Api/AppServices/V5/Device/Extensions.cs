/*
 * Converts between the device API's enum and data types and the forms kept in stored records or
 * returned to older API versions. Classic take types are written as two-letter codes and read back
 * into the V5, V4 or V3 enum. Scan modes move between the VelnoLin enum and the V5 or V4 API
 * enums, and stored user-defined entries become V4 objects. It also copies a BitmapImage's source
 * stream to bytes and picks a MIME type from an image's first bytes. Every enum conversion throws
 * ArgumentOutOfRangeException for a value it has no case for.
 */
using System;
using System.Linq;
using Evvovik.Api.AppServices.V3.Types.Media;
using Evvovik.Api.AppServices.V5.Device.Backend;
using VelnoLin.Tools;
using ScanMode = VelnoLin.Tools.Order.ScanMode;
using UserDefinedInformation = Evvovik.Api.AppServices.V4.Types.Device.UserDefinedInformation;

namespace Evvovik.Api.AppServices.V5.Device
{
    internal static class Extensions
    {
        internal static string[] ToStringRepresentation(this Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType[] classicTakeTypes)
        {
            // A null array gives an empty array instead of throwing, but a single unknown enum
            // value still throws and nothing is returned. Example: { XrayVolume, XrayIntraoral }
            // gives { "XV", "XI" }.
            return classicTakeTypes?.Select(classicTakeType => ToStringRepresentation(classicTakeType)).ToArray() ?? new string[0];
        }

        private static string ToStringRepresentation(this Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType classicTakeType)
        {
            // These codes must stay in step with the three string-to-enum switches below, which
            // read the same codes back.
            switch (classicTakeType)
            {
                case Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayIntraoral:
                    return "XI";

                case Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayVolume:
                    return "XV";

                case Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayExtraoralCeph:
                    return "XC";

                case Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayExtraoralPanorama:
                    return "XP";

                case Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayExtraoralSagital:
                    return "XS";

                default:
                    throw new ArgumentOutOfRangeException("classicTakeType", classicTakeType, null);
            }
        }

        internal static Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType[] ToEnumRepresentation(this string[] classicTakeTypeStrings)
        {
            // Inverse of ToStringRepresentation: { "XV", "XI" } comes back as { XrayVolume,
            // XrayIntraoral }, and null gives an empty array.
            return classicTakeTypeStrings?.Select(classicTakeTypeString => ToEnumRepresentation(classicTakeTypeString)).ToArray() ?? new Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType[0];
        }

        private static Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType ToEnumRepresentation(this string classicTakeTypeString)
        {
            // Matching is exact and case-sensitive, so "xi" or " XI" throws. A null entry also
            // throws, because it falls to the default case.
            switch (classicTakeTypeString)
            {
                case "XI":
                    return Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayIntraoral;

                case "XV":
                    return Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayVolume;

                case "XC":
                    return Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayExtraoralCeph;

                case "XP":
                    return Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayExtraoralPanorama;

                case "XS":
                    return Evvovik.Api.AppServices.V5.Types.Media.ClassicTakeType.XrayExtraoralSagital;

                default:
                    throw new ArgumentOutOfRangeException("classicTakeTypeString", classicTakeTypeString, null);
            }
        }

        internal static Evvovik.Api.AppServices.V4.Types.Media.ClassicTakeType[] ToEnumRepresentationV4(this string[] classicTakeTypeStrings)
        {
            return classicTakeTypeStrings?.Select(classicTakeTypeString => ToEnumRepresentationV4(classicTakeTypeString)).ToArray() ?? new AppServices.V4.Types.Media.ClassicTakeType[0];
        }

        private static Evvovik.Api.AppServices.V4.Types.Media.ClassicTakeType ToEnumRepresentationV4(this string classicTakeType)
        {
            // Accepts the same five codes as the V5 reader and maps each to one V4 member.
            switch (classicTakeType)
            {
                case "XI":
                    return AppServices.V4.Types.Media.ClassicTakeType.TijImage;

                case "XV":
                    return AppServices.V4.Types.Media.ClassicTakeType.TileImage;

                case "XC":
                    return AppServices.V4.Types.Media.ClassicTakeType.TicImage;

                case "XP":
                    return AppServices.V4.Types.Media.ClassicTakeType.TipImage;

                case "XS":
                    return AppServices.V4.Types.Media.ClassicTakeType.TisImage;

                default:
                    throw new ArgumentOutOfRangeException("classicTakeType", classicTakeType, null);
            }
        }        
        internal static Evvovik.Api.AppServices.V3.Types.Media.ClassicTakeType[] ToEnumRepresentationV3(this string[] classicTakeTypeStrings)
        {
            return classicTakeTypeStrings?.Select(classicTakeTypeString => ToEnumRepresentationV3(classicTakeTypeString)).ToArray() ?? new AppServices.V3.Types.Media.ClassicTakeType[0];
        }

        private static Evvovik.Api.AppServices.V3.Types.Media.ClassicTakeType ToEnumRepresentationV3(this string classicTakeType)
        {
            // This reader differs from the other two: "X?" maps to Unknown and there is no "XS"
            // case, so "XS" throws here even though ToStringRepresentation produces it.
            switch (classicTakeType)
            {
                case "XI":
                    return AppServices.V3.Types.Media.ClassicTakeType.Intraoral;

                case "XV":
                    return AppServices.V3.Types.Media.ClassicTakeType.Volume;

                case "XC":
                    return AppServices.V3.Types.Media.ClassicTakeType.Ceph;

                case "XP":
                    return AppServices.V3.Types.Media.ClassicTakeType.Pan;

                case "X?":
                    return AppServices.V3.Types.Media.ClassicTakeType.Unknown;

                default:
                    throw new ArgumentOutOfRangeException("classicTakeType", classicTakeType, null);
            }
        }

        /// <summary>
        /// The bytes of an image loaded from a stream (its StreamSource), read from the start.
        /// </summary>
        public static byte[] ImageToByte(this System.Windows.Media.Imaging.BitmapImage image)
        {
            // StreamSource must be set and seekable, because Position is reset to 0 so the copy
            // starts at the beginning even if the stream was read before. The source stream is
            // left open and positioned at its end.
            var stream = image.StreamSource;
            stream.Position = 0;
            using (var bytes = new System.IO.MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        public static string GetImageMimeType(this byte[] imageData)
        {
            // Each array is the leading byte signature of one format; only the first bytes of
            // imageData are compared, never the rest.
            var bmpHeader = new byte[] { 0x42, 0x4D };
            var gifHeader = new byte[] { 0x47, 0x49, 0x46, 0x38 };
            var jpgHeader = new byte[] { 0xFF, 0xD8, 0xFF };
            var pngHeader = new byte[] { 0x89, 0x50, 0x4E, 0x47 };
            var tifHeader = new byte[] { 0x49, 0x49, 0x2A, 0x00 };

            // Checks run in this order and the first match wins, so an empty or too-short array
            // matches none and yields application/octet-stream. Example: for a one-byte array,
            // Take(2) gives one byte and SequenceEqual fails on length; the same happens for every
            // longer header.
            if (SequenceEquals(imageData, bmpHeader))
                return "image/bmp";

            if (SequenceEquals(imageData, gifHeader))
                return "image/gif";

            if (SequenceEquals(imageData, jpgHeader))
                return "image/jpeg";

            if (SequenceEquals(imageData, pngHeader))
                return "image/png";

            if (SequenceEquals(imageData, tifHeader))
                return "image/tiff";

            return "application/octet-stream";
        }

        /// <summary>
        /// Only Standard and Oem map; any other value throws.
        /// </summary>
        public static ScanMode ToFenterix(this Evvovik.Api.AppServices.V5.Types.Device.ScanMode scanMode)
        {
            switch (scanMode)
            {
                case Evvovik.Api.AppServices.V5.Types.Device.ScanMode.Standard:
                    return ScanMode.dostandard;
                case Evvovik.Api.AppServices.V5.Types.Device.ScanMode.Oem:
                    return ScanMode.dooem;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scanMode), scanMode, null);
            }
        }

        public static Evvovik.Api.AppServices.V5.Types.Device.ScanMode[] ToAppServiceDtos(this ScanMode[] scanModes)
        {
            // Converts eagerly. A null array throws ArgumentNullException from Select, unlike the
            // take type converters, and an unknown value throws before any result is returned.
            return scanModes
                .Select(scanMode => scanMode.ToAppServiceDto())
                .ToArray();
        }

        public static Evvovik.Api.AppServices.V5.Types.Device.ScanMode ToAppServiceDto(this ScanMode scanMode)
        {
            // Maps back from the VelnoLin enum. Only dostandard and dooem have cases, which are
            // the two values ToFenterix produces.
            switch (scanMode)
            {
                case VelnoLin.Tools.Order.ScanMode.dostandard:
                    return Evvovik.Api.AppServices.V5.Types.Device.ScanMode.Standard;
                case VelnoLin.Tools.Order.ScanMode.dooem:
                    return Evvovik.Api.AppServices.V5.Types.Device.ScanMode.Oem;
                default:
                    throw new ArgumentOutOfRangeException(nameof(scanMode), scanMode, null);
            }
        }

        public static global::Evvovik.Api.AppServices.V4.Types.Device.ScanMode[] ToV4ScanModes(this ScanMode[] scanModes)
        {
            // Same pattern as ToAppServiceDtos, producing V4 enum values instead of V5 ones.
            return scanModes
                .Select(sm => sm.ToV4ScanMode())
                .ToArray();
        }

        public static global::Evvovik.Api.AppServices.V4.Types.Device.ScanMode ToV4ScanMode(this ScanMode scanMode)
        {
            switch (scanMode)
            {
                case VelnoLin.Tools.Order.ScanMode.dostandard:
                    return global::Evvovik.Api.AppServices.V4.Types.Device.ScanMode.Standard;

                case VelnoLin.Tools.Order.ScanMode.dooem:
                    return global::Evvovik.Api.AppServices.V4.Types.Device.ScanMode.Oem;

                default:
                    throw new ArgumentOutOfRangeException(nameof(scanMode), scanMode, null);
            }
        }

        public static UserDefinedInformation[] ToV4UserDefinedInformationArray(this UserDefinedInformationDtoInternal[] userDefinedInformation)
        {
            // A null array throws, but a null entry inside it becomes a null entry in the result
            // through ToV4UserDefinedInformation.
            return userDefinedInformation.Select(udi => udi.ToV4UserDefinedInformation()).ToArray();
        }

        public static UserDefinedInformation ToV4UserDefinedInformation(this UserDefinedInformationDtoInternal userDefinedInformation)
        {
            // Builds a new object and copies Key and Value into it, so the V4 result does not
            // share an instance with the stored entry.
            return userDefinedInformation == null
                ? null
                : new UserDefinedInformation
                {
                    Key = userDefinedInformation.Key,
                    Value = userDefinedInformation.Value
                };
        }

        private static bool SequenceEquals(byte[] imageData, byte[] header)
        {
            // Take stops at imageData's length, so a shorter array yields fewer bytes and
            // SequenceEqual returns false rather than throwing. A null imageData throws
            // ArgumentNullException.
            return header.SequenceEqual(imageData.Take(header.Length));
        }
    }
}
