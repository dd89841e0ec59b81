/*
 * Edits little-endian TIFF bytes in memory, working only on the first image file directory.
 * SetTiffSupplemental builds a new, longer array: it inserts a serialized supplemental after the
 * ImageDescription (tag 270) data, then shifts the stored offsets of later entries by the inserted
 * length. The other two methods overwrite the caller's array in place and leave its length
 * unchanged.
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
    public class EvvovikTiffWriter
    {
        private static bool IsInBounds<T>(byte[] buffer, long offset)
        {
            return offset >= 0 && offset <= buffer.Length - (long)Marshal.SizeOf<T>();
        }

        /// <summary>
        /// Returns null if the header or directory is unusable, and otherwise a copy of buffer.
        /// When no tag 270 entry has Offset above 0 and Count above 2, the copy is unchanged.
        /// </summary>
        public static byte[] SetTiffSupplemental(byte[] buffer, SupplementalData suppData)
        {
            if (!IsInBounds<TiffHeader>(buffer, 0)) return null;

            // Read TIFF header
            var header = buffer.PtrToStructure<TiffHeader>(0);

            // We only need little endian
            if (Encoding.UTF8.GetString(BitConverter.GetBytes(header.UwByteorder)) != "II") return null;

            if (!IsInBounds<TiffIFD>(buffer, header.UdwIFDOffset)) return null;

            // Change offset by this amount
            uint newOffsetContraOffset = 0;

            // Create memory stream
            var bufferList = new List<byte>(buffer);

            // Jump to image file directory
            var ifd = buffer.PtrToStructure<TiffIFD>((int)header.UdwIFDOffset);

            for (var i = 0; i < ifd.CuwTags; i++)
            {
                if (!IsInBounds<TiffTag>(buffer, header.UdwIFDOffset + 2 + i * 12L)) break;

                var tagPosition = (int)(header.UdwIFDOffset + 2 + i * 12);
                var tag = buffer.PtrToStructure<TiffTag>(tagPosition);

                // Insert the supplemental after the xml data
                if (tag.Identifier == 270 && tag.Offset > 0 && tag.Count > 2)
                {
                    // End of xml data
                    var endofXml = (int)(tag.Offset + tag.Count);

                    var suppBytes = suppData.StructureToPtr();
                    // The serialized length becomes the shift added to each later external offset.
                    newOffsetContraOffset = (uint)suppBytes.Length;

                    // Insert data
                    bufferList.InsertRange(endofXml, suppBytes);

                    // Skips the offset shift for the 270 entry itself, whose data begins before
                    // the insertion point.
                    continue;
                }

                // Nothing inserted yet
                if (newOffsetContraOffset <= 0) continue;

                // Only tags referencing external data
                if (tag.Type != 2 && tag.Type != 5 && tag.Type != 10) continue;

                // Types 2, 5 and 10 are ASCII, RATIONAL and SRATIONAL, at 1 or 8 bytes per item.
                // Values of four bytes or less sit inside the entry and stay put: an ASCII count
                // of 4 is skipped, while a count of 5 or any rational is moved.
                if (tag.Count * (tag.Type == 2 ? 1 : 8) <= 4) continue;

                // Write the offsets
                tag.Offset += newOffsetContraOffset;
                var tagData = tag.StructureToPtr();

                // Replace the tag entry
                bufferList.RemoveRange(tagPosition, tagData.Length);
                // Removing and inserting the same number of bytes replaces the entry without
                // moving anything after it.
                bufferList.InsertRange(tagPosition, tagData);
            }

            return bufferList.ToArray();
        }

        /// <summary>
        /// Overwrites, in place, the offset field of the first entry with identifier, which is the
        /// slot holding inline values. Returns false when the header, the directory or the
        /// identifier is not found.
        /// </summary>
        public static bool SetInternalTagValue(byte[] buffer, ushort identifier, ushort internalValue)
        {
            if (!IsInBounds<TiffHeader>(buffer, 0)) return false;

            // Read TIFF header
            var header = buffer.PtrToStructure<TiffHeader>(0);

            // We only need little endian
            if (Encoding.UTF8.GetString(BitConverter.GetBytes(header.UwByteorder)) != "II") return false;

            if (!IsInBounds<TiffIFD>(buffer, header.UdwIFDOffset)) return false;

            // Jump to image file directory
            var ifd = buffer.PtrToStructure<TiffIFD>((int)header.UdwIFDOffset);

            // Find matching tag
            for (var i = 0; i < ifd.CuwTags; i++)
            {
                if (!IsInBounds<TiffTag>(buffer, header.UdwIFDOffset + 2 + i * 12L)) break;

                var tag = buffer.PtrToStructure<TiffTag>((int)(header.UdwIFDOffset + 2 + i * 12));

                if (tag.Identifier != identifier) continue;

                tag.Offset = internalValue;
                var data = tag.StructureToPtr();

                // Replace original data
                Buffer.BlockCopy(data, 0, buffer, (int)(header.UdwIFDOffset + 2 + i * 12), data.Length);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies externalValue over the bytes at the first matching entry's Offset. The referenced
        /// data changes, but the entry's count and the file length stay the same.
        /// </summary>
        public static bool SetExternalTagValue(byte[] buffer, ushort identifier, byte[] externalValue)
        {
            if (!IsInBounds<TiffHeader>(buffer, 0)) return false;

            // Read TIFF header
            var header = buffer.PtrToStructure<TiffHeader>(0);

            // We only need little endian
            if (Encoding.UTF8.GetString(BitConverter.GetBytes(header.UwByteorder)) != "II") return false;

            if (!IsInBounds<TiffIFD>(buffer, header.UdwIFDOffset)) return false;

            // Jump to image file directory
            var ifd = buffer.PtrToStructure<TiffIFD>((int)header.UdwIFDOffset);

            // Find matching tag
            for (var i = 0; i < ifd.CuwTags; i++)
            {
                if (!IsInBounds<TiffTag>(buffer, header.UdwIFDOffset + 2 + i * 12L)) break;

                var tag = buffer.PtrToStructure<TiffTag>((int)(header.UdwIFDOffset + 2 + i * 12));

                if (tag.Identifier != identifier) continue;

                // Replace original data
                Buffer.BlockCopy(externalValue, 0, buffer, (int)tag.Offset, externalValue.Length);

                return true;
            }

            return false;
        }
    }
}
