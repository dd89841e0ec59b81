using System;
using System.IO;
using DicomWrapper;
using UnmanagedDcmtk;

namespace DicomFileWrapper {
    /// <summary>
    /// Builds a DICOM file through DCMAccess, either new or on top of the tags of a DICOM buffer, and saves it to a
    /// file or to memory. Tags of a sequence are named by keyword or as "gggg,eeee".
    /// </summary>
    public class DicomFileWriter : DCMAccess {
        public DicomFileWriter() {
        }

        public DicomFileWriter(byte[] dicomBuffer) {
            if (dicomBuffer != null && dicomBuffer.Length > 0)
                DicomFileReader.Pinned(dicomBuffer, Setup);
        }

        public void SetTag(ushort group, ushort element, string value) {
            SetDcmTagStringValue(group, element, value);
        }

        public void SetTag(ushort group, ushort element, ushort value) {
            SetDcmTagUInt16Value(group, element, value);
        }

        public void SetTag(ushort group, ushort element, short value) {
            SetDcmTagInt16Value(group, element, value);
        }

        public void SetTag(ushort group, ushort element, uint value) {
            SetDcmTagUInt32Value(group, element, value);
        }

        public void SetTag(ushort group, ushort element, byte[] value) {
            Dataset.Put(DcmDictionary.Tag(group, element), "OB", (byte[])value.Clone());
        }

        public void SetTagEmpty(ushort group, ushort element) {
            SetDcmEmptyTagValue(group, element);
        }

        /// <summary>
        /// Sets the tags in item <paramref name="itemNum"/> of the sequence, adding the items up to it.
        /// </summary>
        public void SetSequenceTag(ushort group, ushort element, int itemNum, DicomTag[] sequenceTags) {
            var item = Dataset.Item(DcmDictionary.Tag(group, element), itemNum, true);
            foreach (var tag in sequenceTags)
                item.PutString(DcmDictionary.Parse(tag.key), tag.value ?? string.Empty);
        }

        /// <summary>
        /// Puts each group as a sequence of one item, holding the group's tags, into item <paramref name="itemNum"/>
        /// of the sequence.
        /// </summary>
        public void SetSequenceTags(ushort group, ushort element, int itemNum, SequenceGroup[] sequenceGroups) {
            var item = Dataset.Item(DcmDictionary.Tag(group, element), itemNum, true);
            foreach (var sequenceGroup in sequenceGroups) {
                var inner = item.Item(DcmDictionary.Parse(sequenceGroup._key), 0, true);
                foreach (var tag in sequenceGroup._value ?? new DicomTag[0])
                    inner.PutString(DcmDictionary.Parse(tag.key), tag.value ?? string.Empty);
            }
        }

        public void SetPixelDataTagAsBytes(byte[] data) {
            Dataset.Put(0x7FE00010, "OB", (byte[])data.Clone());
        }

        /// <summary>
        /// The bytes hold little-endian 16-bit samples.
        /// </summary>
        public void SetPixelDataTagAsWords(byte[] data) {
            Dataset.Put(0x7FE00010, "OW", (byte[])data.Clone());
        }

        public bool SaveAsFile(string filename) {
            try {
                File.WriteAllBytes(filename, (byte[])SaveAsBuffer());
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                return false;
            }
        }

        /// <summary>
        /// The whole DICOM file as a byte[].
        /// </summary>
        public object SaveAsBuffer() {
            return DicomFileReader.Pinned(new byte[GetBufferLength()], SaveAsBuffer);
        }
    }
}
