using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Api.AppServices.V3.Types.Media;

namespace Evvovik.Api.AppServices.V3.Device
{
    internal static class Extensions
    {
        public static IReadOnlyCollection<string> ToClassicTakeTypes(this ClassicTakeType[] classicTakeTypes)
        {
            // A null input gives an empty list, never null.
            return classicTakeTypes?.Select(classicTakeType => classicTakeType.ToClassicTakeType()).ToList() ?? new List<string>();
        }

        /// <summary>
        /// This should match the CDM TakeOrderType names exactly and likely has to be adjusted if these are changed!
        /// This is a bit silly, but better then to reference the CDM business dlls.
        /// </summary>
        public static string ToClassicTakeType(this ClassicTakeType classicTakeType)
        {
            // Codes by type: Ceph gives XC, Pan XP, Intraoral XI, Volume XV, Unknown X? (an X-ray
            // of no named kind). Any undefined enum value throws.
            switch (classicTakeType)
            {
                case ClassicTakeType.Ceph:
                    return "XC";
                case ClassicTakeType.Pan:
                    return "XP";
                case ClassicTakeType.Intraoral:
                    return "XI";
                case ClassicTakeType.Volume:
                    return "XV";
                case ClassicTakeType.Unknown:
                    return "X?";
            }
            throw new ArgumentOutOfRangeException("classicTakeType", classicTakeType, null);
        }

        /// <summary>
        /// Detects the format from the leading magic bytes. Data shorter than a header cannot match
        /// it, and anything unmatched, empty data included, falls back to application/octet-stream.
        /// </summary>
        public static string GetImageMimeType(this byte[] imageData)
        {
            var bmp = new byte[] { 0x42, 0x4D };
            var gif = new byte[] { 0x47, 0x49, 0x46, 0x38 };
            var jpeg = new byte[] { 0xFF, 0xD8, 0xFF };
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47 };
            var tif = new byte[] { 0x49, 0x49, 0x2A, 0x00 };

            if (SequenceEquals(imageData, bmp))
                return "image/bmp";
            if (SequenceEquals(imageData, gif))
                return "image/gif";
            if (SequenceEquals(imageData, jpeg))
                return "image/jpeg";
            if (SequenceEquals(imageData, png))
                return "image/png";
            if (SequenceEquals(imageData, tif))
                return "image/tiff";
            return "application/octet-stream";
        }

        /// <summary>
        /// Take returns at most header.Length bytes. A shorter input therefore compares unequal
        /// instead of throwing.
        /// </summary>
        private static bool SequenceEquals(byte[] imageData, byte[] header)
        {
            return header.SequenceEqual(imageData.Take(header.Length));
        }
    }
}
