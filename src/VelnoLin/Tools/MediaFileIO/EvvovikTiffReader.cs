/*
 * Reads little-endian TIFF bytes held in memory and extracts three things: a supplemental
 * structure stored right after the ImageDescription (tag 270) data, a trailing macro block found
 * through a pointer in the last four valid bytes, and the raw bytes of one entry in the first
 * image file directory. Each method checks the header byte order first. It tests every structure
 * with IsInBounds before marshalling it, and on any failure it returns an empty or default result
 * instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// Holds only static helpers and keeps no state, so the methods can be called in any order.
    /// </summary>
    public abstract class EvvovikTiffReader
    {
        /// <summary>
        /// True when a whole T fits at offset. The arithmetic runs in long so a large offset cannot
        /// wrap around; for a 12-byte structure in a 100-byte buffer, offsets 0 through 88 pass.
        /// </summary>
        private static bool IsInBounds<T>(byte[] buffer, long offset)
        {
            return offset >= 0 && offset <= buffer.Length - (long)Marshal.SizeOf<T>();
        }

        /// <summary>
        /// size is the count of valid bytes and may be below buffer.Length, and a supplemental
        /// starting at or past it is skipped. Returns default when the header, the directory or
        /// every tag 270 entry is unusable.
        /// </summary>
        public static SupplementalData GetTiffSupplemental(byte[] buffer, int size)
        {
            if (!IsInBounds<TiffHeader>(buffer, 0)) return default;

            // Read TIFF header
            var header = buffer.PtrToStructure<TiffHeader>(0);

            // We only need little endian
            if (Encoding.UTF8.GetString(BitConverter.GetBytes(header.UwByteorder)) != "II") return default;

            if (!IsInBounds<TiffIFD>(buffer, header.UdwIFDOffset)) return default;

            // Jump to image file directory
            var ifd = buffer.PtrToStructure<TiffIFD>((int)header.UdwIFDOffset);

            // Find matching tag
            for (var i = 0; i < ifd.CuwTags; i++)
            {
                // Entries are 12 bytes each and start 2 bytes into the directory, past its entry
                // count, so a truncated directory ends the search instead of failing.
                if (!IsInBounds<TiffTag>(buffer, header.UdwIFDOffset + 2 + i * 12L)) break;

                var tag = buffer.PtrToStructure<TiffTag>((int)(header.UdwIFDOffset + 2 + i * 12));

                if (tag.Identifier != 270) continue;

                // The supplemental sits directly after the description data: Offset 256 and Count
                // 50 put it at byte 306. long keeps the sum from overflowing.
                var suppOffset = (long)tag.Offset + tag.Count;

                // If this tag is past the end of the file, skip it.
                if (suppOffset >= size || !IsInBounds<SupplementalData>(buffer, suppOffset)) continue;

                return buffer.PtrToStructure<SupplementalData>((int)suppOffset);
            }

            return default;
        }

        /// <summary>
        /// The last four valid bytes hold the distance back from size to a heading that must read
        /// SMF100. With size 1000 and MacroPos 200, the heading is at 800 and items start at 828.
        /// Every item must fit in the buffer, and the result is bytes 800 through 999, including
        /// the pointer itself.
        /// </summary>
        public static byte[] GetTiffMacros(byte[] buffer, int size)
        {
            if (!IsInBounds<TiffHeader>(buffer, 0)) return new byte[0];

            // Read TIFF header
            var header = buffer.PtrToStructure<TiffHeader>(0);

            // We only need little endian
            if (Encoding.UTF8.GetString(BitConverter.GetBytes(header.UwByteorder)) != "II") return new byte[0];

            if (size < 4 || size > buffer.Length || !IsInBounds<MacroPosition>(buffer, (long)size - 4)) return new byte[0];

            // Read position pointer
            var position = buffer.PtrToStructure<MacroPosition>(size - 4);

            // Jump to position
            if (position.MacroPos >= size) return new byte[0];

            if (!IsInBounds<MacroHead>(buffer, size - position.MacroPos)) return new byte[0];

            // Read heading
            var head = buffer.PtrToStructure<MacroHead>((int)(size - position.MacroPos));

            // Only if valid
            if (head.SzVersion != "SMF100")
                return new byte[0];

            if (size - position.MacroPos + 28 + (long)head.CuwMakros * 42 > buffer.Length)
                return new byte[0];

            // Create list holding the macros
            var macros = new List<MacroItem>((int)head.CuwMakros);

            // Iterate macros
            for (var i = 0; i < head.CuwMakros; i++)
            {
                if (!IsInBounds<MacroItem>(buffer, size - position.MacroPos + 28 + i * 42L)) return new byte[0];

                // Read the target data (42 bytes each, following the 28 byte heading)
                macros.Add(buffer.PtrToStructure<MacroItem>((int)(size - position.MacroPos + 28 + i * 42)));
            }

            // Create new array holding data until end
            var dataStack = new byte[position.MacroPos];

            // Copy to this buffer
            Buffer.BlockCopy(buffer, (int)(size - position.MacroPos), dataStack, 0, (int)position.MacroPos);

            return dataStack;
        }

        /// <summary>
        /// Returns data for the first entry whose identifier equals tag.ID. For a count above four,
        /// it copies one byte fewer than tag.Length from Offset. Otherwise it returns the bytes of
        /// the offset field itself.
        /// </summary>
        public static byte[] GetTagData(byte[] buffer, FreeImageAPI.Metadata.MetadataTag tag)
        {
            if (!IsInBounds<TiffHeader>(buffer, 0)) return new byte[0];

            // Read TIFF header
            var header = buffer.PtrToStructure<TiffHeader>(0);

            // We only need little endian
            if (Encoding.UTF8.GetString(BitConverter.GetBytes(header.UwByteorder)) != "II") return new byte[0];

            if (!IsInBounds<TiffIFD>(buffer, header.UdwIFDOffset)) return new byte[0];

            // Jump to image file directory
            var ifd = buffer.PtrToStructure<TiffIFD>((int)header.UdwIFDOffset);

            // Find matching tag
            for (var i = 0; i < ifd.CuwTags; i++)
            {
                if (!IsInBounds<TiffTag>(buffer, header.UdwIFDOffset + 2 + i * 12L)) break;

                var tagI = buffer.PtrToStructure<TiffTag>((int) (header.UdwIFDOffset + 2 + i * 12));

                if (tagI.Identifier != tag.ID) continue;

                if (tag.Length >= int.MaxValue) break;

                var data = new byte[(int)tag.Length - 1];

                if (tagI.Count > 4)
                {
                    // Read the data from the referenced position
                    Buffer.BlockCopy(buffer, (int) tagI.Offset, data, 0, (int) tag.Length - 1);
                }
                else
                {
                    // The value is stored in the offset field itself
                    data = BitConverter.GetBytes(tagI.Offset);
                }

                return data;
            }

            return new byte[0];
        }
    }
}
