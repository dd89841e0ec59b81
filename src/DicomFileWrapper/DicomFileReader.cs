using System;
using System.IO;
using System.Runtime.InteropServices;
using DicomWrapper;
using UnmanagedDcmtk;

namespace DicomFileWrapper {
    /// <summary>
    /// Reads a DICOM file, or a DICOM file held in memory, through DCMAccess. Absent tags read as null.
    /// </summary>
    public class DicomFileReader : DCMAccess {
        /// <summary>
        /// A missing file leaves the reader empty, so that IsDicomFile tells false.
        /// </summary>
        public DicomFileReader(string path) {
            if (path != null && File.Exists(path))
                Pinned(File.ReadAllBytes(path), Setup);
        }

        public DicomFileReader(IntPtr stream, uint streamLength) {
            Setup(stream, streamLength);
        }

        public bool IsDicomFile() {
            return Dataset.IsDicom;
        }

        public string GetTag(ushort group, ushort element) {
            return GetDcmTagAsString(group, element);
        }

        /// <summary>
        /// The value's bytes as a byte[], or null where the tag is absent.
        /// </summary>
        public object GetTagAsByteArray(ushort group, ushort element) {
            return Dataset.Find(DcmDictionary.Tag(group, element))?.Value?.Clone();
        }

        /// <summary>
        /// The sequence as XML of sequence, item and element nodes, each named by its keyword; null where absent.
        /// </summary>
        public string GetSequenceTag(ushort group, ushort element) {
            return Dataset.GetSequenceXml(DcmDictionary.Tag(group, element));
        }

        /// <summary>
        /// The pixel bytes of <paramref name="frameCount"/> frames from <paramref name="firstFrame"/> on, as stored, or
        /// null where there are none or they are compressed. A frame is Rows x Columns x SamplesPerPixel samples of
        /// BitsAllocated bits; the last frame also takes a padding byte that follows it. The pixel bytes are the same
        /// with or without <paramref name="forDisplay"/>, since no rendering step stands between.
        /// </summary>
        public byte[] GetImageSlices(uint firstFrame, uint frameCount, bool forDisplay) {
            var pixels = Dataset.Find(0x7FE00010);
            if (pixels == null || pixels.Encapsulated || pixels.Value == null) return null;
            long frame = Number(0x0028, 0x0010) * Number(0x0028, 0x0011) * Math.Max(1, Number(0x0028, 0x0002)) * ((Number(0x0028, 0x0100) + 7) / 8);
            if (frame == 0) return (byte[])pixels.Value.Clone();
            var start = firstFrame * frame;
            if (start >= pixels.Value.Length) return null;
            var length = Math.Min(pixels.Value.Length - start, frameCount * frame);
            if (pixels.Value.Length - start - length == 1) length++;
            var slices = new byte[length];
            Array.Copy(pixels.Value, start, slices, 0, length);
            return slices;
        }

        public byte[] SaveHeaderAsBuffer() {
            return Pinned(new byte[GetHeaderLength()], SaveHeaderAsBuffer);
        }

        public byte[] SavePrivateTagsAsBuffer() {
            return Pinned(new byte[GetPrivateTagsLength()], SavePrivateTagsAsBuffer);
        }

        private long Number(ushort group, ushort element) {
            long value;
            return long.TryParse(GetTag(group, element), out value) ? value : 0;
        }

        /// <summary>
        /// Hands the array's pinned memory to a call that reads or fills it, and returns the array.
        /// </summary>
        internal static byte[] Pinned(byte[] data, Action<IntPtr, uint> call) {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try {
                call(handle.AddrOfPinnedObject(), (uint)data.Length);
            }
            finally {
                handle.Free();
            }
            return data;
        }

        internal static byte[] Pinned(byte[] data, Func<IntPtr, uint, uint> call) {
            return Pinned(data, (pointer, length) => { call(pointer, length); });
        }
    }
}
