/*
 * Reads a DICOM dataset through a DicomFileReader wrapper, built either from a file path or from a
 * stream whose bytes are copied into a pinned managed buffer. Typed tag groups are all built on
 * that same reader. Further methods derive acquisition and birth timestamps, raw and display-ready
 * pixel buffers, embedded XML, referenced volume IDs and DICOMDIR entries. The pinned buffer has
 * to stay alive until Dispose, which releases the reader first and then unpins the buffer. The
 * DICOMDIR methods read _filepath, which only the path constructor sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using DicomFileWrapper;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Xml;

namespace VelnoLin.Tools.MediaFileIO
{
    public class DicomReader : IDisposable
    {
        private readonly string _filepath;
        private readonly DicomFileReader _dcmAccess;
        /// <summary>
        /// The sentinel date 1900-01-01, which PatientsBirthDateTime treats as "no birth date".
        /// </summary>
        private readonly DateTime _xgNullDate;
        /// <summary>
        /// Not readonly on purpose: GCHandle is a struct, and calling Free on a readonly field
        /// would act on a defensive copy and leave this field's IsAllocated unchanged.
        /// </summary>
        private GCHandle _dataHandle;
        private readonly DicomImagingGroup DicomImagingField;
        private readonly DicomMediaInfoGroup DicomMediaInfoField;
        private readonly DicomPatientGroup DicomPatientField;
        private readonly DicomRadiationGroup DicomRadiationField;
        private readonly DicomStudyGroup DicomStudyField;
        private readonly DicomImplementationGroup DicomImplementationField;
        private readonly DicomEvvovikGroup DicomEvvovikField;

        /// <summary>
        ///     Constructor to create a <see cref="DicomReader" /> object for a DICOM file in memory
        ///     given that data as a stream.
        /// </summary>
        /// <param name="stream">
        ///     <code>Stream</code> DICOM file data from memory in byte format.
        /// </param>
        public DicomReader(Stream stream)
        {
            Assertion.NotNull(stream, () => stream);
            _xgNullDate = new DateTime(1900, 1, 1);

            if (stream.CanRead)
            {
                // 10000 is only the starting capacity; CopyTo grows the stream as needed.
                var memoryStream = new MemoryStream(10000);

                stream.CopyTo(memoryStream);
                memoryStream.Position = 0;

                // GetBuffer returns the underlying array without copying, and it may be longer
                // than the data; that is why memoryStream.Length, not data.Length, is passed to
                // the reader.
                var data = memoryStream.GetBuffer();

                // Pinning stops the garbage collector from moving the array, so the address handed
                // to the native reader stays valid until Dispose frees the handle.
                _dataHandle = GCHandle.Alloc(data, GCHandleType.Pinned);

                if (_dataHandle.IsAllocated)
                {
                    _dcmAccess = new DicomFileReader(_dataHandle.AddrOfPinnedObject(), (uint)memoryStream.Length);
                    // Closing the stream does not release the array; the GCHandle still references
                    // it and keeps it pinned.
                    memoryStream.Close();
                    memoryStream.Dispose();
                }
                else
                    throw new Exception("Handle could not be allocated");
            }

            // Every group receives the same reader instance, so they all read the one dataset
            // loaded above.
            DicomImagingField = new DicomImagingGroup(_dcmAccess);
            DicomMediaInfoField = new DicomMediaInfoGroup(_dcmAccess);
            DicomPatientField = new DicomPatientGroup(_dcmAccess);
            DicomRadiationField = new DicomRadiationGroup(_dcmAccess);
            DicomEvvovikField = new DicomEvvovikGroup(_dcmAccess);
            DicomStudyField = new DicomStudyGroup(_dcmAccess);
            DicomImplementationField = new DicomImplementationGroup(_dcmAccess);
        }


        public DicomReader(string filepath)
        {
            _xgNullDate = new DateTime(1900, 1, 1);
            _filepath = filepath;
            _dcmAccess = new DicomFileReader(filepath);

            DicomImagingField = new DicomImagingGroup(_dcmAccess);
            DicomMediaInfoField = new DicomMediaInfoGroup(_dcmAccess);
            DicomPatientField = new DicomPatientGroup(_dcmAccess);
            DicomRadiationField = new DicomRadiationGroup(_dcmAccess);
            DicomEvvovikField = new DicomEvvovikGroup(_dcmAccess);
            DicomStudyField = new DicomStudyGroup(_dcmAccess);
            DicomImplementationField = new DicomImplementationGroup(_dcmAccess);
        }


        public DicomImagingGroup DicomImaging => DicomImagingField;
        public DicomMediaInfoGroup DicomMediaInfo => DicomMediaInfoField;
        public DicomPatientGroup DicomPatient => DicomPatientField;
        public DicomRadiationGroup DicomRadiation => DicomRadiationField;
        public DicomStudyGroup DicomStudy => DicomStudyField;
        public DicomImplementationGroup DicomImplementation => DicomImplementationField;
        public DicomEvvovikGroup DicomEvvovik => DicomEvvovikField;

        /// <summary>
        ///     Implements method Dispose() of IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            // The reader is disposed before the buffer is unpinned, because it may still point
            // into that memory.
            _dcmAccess.Dispose();

            // A reader built from a file path never allocates the handle, so its default value
            // reports IsAllocated as false and Free is skipped.
            if (_dataHandle.IsAllocated)
                _dataHandle.Free();
        }

        public IEnumerable<string> GetEvvovikRepresentativePaths()
        {
            // Keeps only VOLUME and IMAGE entries and returns their relative paths; any other
            // entry type is dropped by IsRelevantPath.
            return DicomDirReader
                    .GetEntries(_filepath)
                    .Where(IsRelevantPath)
                    .Select(representative => representative.RelativePath);
        }

        private bool IsRelevantPath(DirectoryEntry entry)
        {
            switch (entry.ItemType)
            {
                case DirectoryEntryType.VOLUME:
                    return true;
                case DirectoryEntryType.IMAGE:
                    return true;
                default:
                    return false;
            }
        }


        public bool IsRelevantSop()
        {
            // Returns false only when the tag's value equals this UID, compared
            // case-insensitively. The group and element are written in decimal here, so 22 is
            // 0x16.
            return !_dcmAccess.GetTag(8, 22).Equals("1.2.840.10008.5.1.4.1.1.104.1", StringComparison.InvariantCultureIgnoreCase);
        }

        public SeriesPathsHolder GetMediaDirectoryImport(string pathPrefix)
        {
            // Groups DICOMDIR entries by series UID and maps each UID to its prefixed paths. For
            // example, prefix "D:\x" with relative path "IMG1" yields "D:\x\\IMG1", because the
            // regular string "\\\\" produces two backslashes. An entry with a null SeriesUID makes
            // ToDictionary throw.
            return new SeriesPathsHolder(
                DicomDirReader
                    .GetEntries(_filepath)
                    .GroupBy(entry => entry.SeriesUID)
                    .ToDictionary(
                        value => value.Key,
                        value => value
                            .Select(it => $"{pathPrefix}\\\\{it.RelativePath}").ToList()
                    )
            );
        }

        public DateTime? AcquisitionDateTime()
        {
            var acqDate = DicomVRConverter.ParseDicomDate(_dcmAccess.GetTag(0x0008, 0x0022));
            var acqTime = DicomVRConverter.ParseDicomTime(_dcmAccess.GetTag(0x0008, 0x0032));

            // When an acquisition date exists, a parsed time such as 14:30 is added to that date's
            // midnight. The combined DateTime tag is read only when the date is missing, not when
            // only the time fails to parse.
            if (acqDate != null)
            {
                if (acqTime == null)
                    return acqDate;

                return acqDate + acqTime.Value.TimeOfDay;
            }

            return DicomVRConverter.ParseDicomDateTime(_dcmAccess.GetTag(0x0008, 0x002A));
        }

        public DateTime? PatientsBirthDateTime()
        {
            var birthDate = DicomVRConverter.ParseDicomDate(_dcmAccess.GetTag(0x0010, 0x0030));

            // A missing date and the 1900-01-01 sentinel both give null, and in either case the
            // birth time is never read.
            if (birthDate == null || birthDate == _xgNullDate)
                return null;

            var birthTime = DicomVRConverter.ParseDicomTime(_dcmAccess.GetTag(0x0010, 0x0032));

            if (birthTime == null)
                return birthDate;

            return birthDate + birthTime.Value.TimeOfDay;
        }

        public bool IsDicomDir()
        {
            return DicomDirReader.GetEntries(_filepath).Any();
        }

        public bool IsDicomFile()
        {
            return _dcmAccess.IsDicomFile();
        }

        public bool IsMultiFrame()
        {
            // A null frame count compares as false, so a file without the tag counts as
            // single-frame.
            return DicomImaging.NumberOfFrames > 1;
        }

        #region Get Buffers for Study Data

        public byte[] ByteImage()
        {
            // Reads every frame, starting at frame 0; a missing frame count is read as one frame.
            return _dcmAccess.GetImageSlices(0x00, (uint)(DicomImaging.NumberOfFrames ?? 1), true);
        }

        public byte[] ByteRawData()
        {
            // Get the Raw Data into a Byte Buffer
            byte[] buffer = _dcmAccess.GetImageSlices(0x00, (uint)(DicomImaging.NumberOfFrames ?? 1), false);

            // Without rows and columns the buffer can't be checked against the image size
            if (!DicomImaging.Columns.HasValue || !DicomImaging.Rows.HasValue)
            {
                return buffer;
            }

            if (DicomImaging.BitsAllocated.HasValue)
            {
                // Rounds up to the nearest whole byte
                // e.g. 12bpp / 8 = 2 --- see definitions for more
                var bytesAllocatedPerPixel = (DicomImaging.BitsAllocated.Value + 7) / 8;

                // This is the size of a single frame. For example, 512 columns, 512 rows and 2
                // bytes per pixel give 524288, so a 524289-byte buffer is trimmed. Any other
                // mismatch, including a multi-frame buffer, is returned unchanged.
                var bufferSize = DicomImaging.Columns.Value * DicomImaging.Rows.Value * bytesAllocatedPerPixel;

                // If the buffer holds one padding byte beyond the image size, trim it
                if (buffer != null && buffer.Length == bufferSize + 1)
                {
                    Array.Resize(ref buffer, bufferSize);
                }
            }

            return buffer;
        }

        /// <summary>
        ///     This function gets the slice from the middle of a multi-frame image.
        /// </summary>
        /// <returns>
        ///     <c>Byte[]</c> Buffer containing the slice from the middle of the DICOM
        ///     buffer, or <c>null</c> if the image is not multi-frame.
        /// </returns>
        public byte[] ByteRawDataSlicesAt()
        {
            // IsMultiFrame guarantees that NumberOfFrames has a value, so the .Value below cannot
            // throw.
            if (!IsMultiFrame()) return null;

            // The zero-based index is the frame count halved: 5 frames give frame 2 (the exact
            // middle), and 4 frames give frame 2 (the later of the two middle frames).
            return _dcmAccess.GetImageSlices(
                (uint)(DicomImaging.NumberOfFrames >> 1).Value, 1, false
            );
        }

        public byte[] GetHeaderBuffer()
        {
            return _dcmAccess.SaveHeaderAsBuffer();
        }

        public byte[] GetPrivateTagsBuffer()
        {
            return _dcmAccess.SavePrivateTagsAsBuffer();
        }

        public byte[] PrivRawDataArray()
        {
            byte[] tempBuffer = (byte[])_dcmAccess.GetTagAsByteArray(0x8201, 0x1210);

            var sml = DicomVRConverter.ParseDicomUnsignedLong(
                _dcmAccess.GetTag(0x8201, 0x1200));

            if (tempBuffer == null || !sml.HasValue)
                return null;

            // The result is truncated to whichever is smaller, the declared length or the actual
            // byte count. A 100-byte buffer with a declared 60 gives 60 bytes; with a declared 200
            // it gives all 100.
            var length = sml.Value < (ulong)tempBuffer.Length ? (int)sml.Value : tempBuffer.Length;

            Array.Resize(ref tempBuffer, length);
            return tempBuffer;
        }

        public string PrivObjectModelPlace()
        {
            string tempBuffer;
            byte[] bytBuffer;

            bytBuffer = (byte[])_dcmAccess.GetTagAsByteArray(0x8101, 0x1110);

            // The bytes are decoded with Encoding.Default before truncation, so the declared
            // length below is applied to characters, not bytes.
            tempBuffer = bytBuffer == null ? null : Encoding.Default.GetString(bytBuffer);

            var sml = DicomVRConverter.ParseDicomUnsignedLong(
                _dcmAccess.GetTag(0x8101, 0x1120));

            if (tempBuffer == null || !sml.HasValue)
                return null;

            var length = sml.Value < (ulong)tempBuffer.Length ? (int)sml.Value : tempBuffer.Length;

            return tempBuffer.Substring(0, length);
        }

        /// <summary>
        ///     Get the pixel data from the file prepared for display, if it exists:
        ///     rescaled, optionally windowed, 12 bit grayscale shifted to 16 bit
        ///     and MONOCHROME1 inverted.
        ///     <see cref="DicomReaderTools.ScaledPixelData(Byte[], UInt16?, Double, Double)" />
        ///     <see cref="DicomReaderTools.IsGrayScale(DicomImagingGroup)" />
        ///     <see cref="DicomReaderTools.CanApplyWindowing(DicomImagingGroup)" />
        ///     <see cref="DicomReaderTools.WindowedPixelData(DicomImagingGroup, Byte[])" />
        ///     <see cref="DicomReaderTools.Shift12BitsTo16(Byte[])" />
        /// </summary>
        /// <returns>
        ///     <c>Byte[]</c> as pixel data or <c>null</c> if no pixel data is found.
        /// </returns>
        public byte[] PixelDataForDisplay(bool applyWindowing)
        {
            // A call with only the bool binds to this overload, which feeds it ByteRawData.
            return PixelDataForDisplay(ByteRawData(), applyWindowing);
        }

        /// <summary>
        ///     The given pixel data of this file (e.g. turned upright) prepared for display as above.
        /// </summary>
        public byte[] PixelDataForDisplay(byte[] rawDataBuffer, bool applyWindowing = false)
        {
            byte[] buffer;

            if (rawDataBuffer == null)
                return null;

            byte[] outBuffer;

            // The order is rescale, then window, then widen 12-bit grayscale to 16 bits, then
            // invert MONOCHROME1. Each step consumes the output of the one before, so windowing
            // sees rescaled values.
            if (DicomReaderTools.CanRescale(DicomImaging))
            {
                outBuffer = DicomReaderTools
                    .ScaledPixelData(rawDataBuffer, DicomImaging.BitsAllocated, DicomImaging.RescaleSlope.Value,
                        DicomImaging.RescaleIntersept.Value);
            }
            else
            {
                outBuffer = rawDataBuffer;
            }

            var windowed = applyWindowing && DicomReaderTools.CanApplyWindowing(DicomImaging)
                ? DicomReaderTools.WindowedPixelData(DicomImaging, outBuffer)
                : outBuffer;

            // The shift applies only to grayscale images whose BitsStored is exactly 12; any other
            // depth or colour model passes through unchanged.
            if (DicomReaderTools.IsGrayScale(DicomImaging) && DicomImaging.BitsStored == 12)
            {
                buffer = DicomReaderTools.Shift12BitsTo16(windowed);
            }
            else
            {
                buffer = windowed;
            }

            if (DicomImaging.PhotometricInterpretation == "MONOCHROME1")
            {
                // The inversion is sized by BitsAllocated, not BitsStored.
                return DicomReaderTools.Invert(buffer, DicomImaging.BitsAllocated);
            }

            return buffer;
        }

        /// <summary>
        ///     The given pixel data with this file's window applied, where it has one.
        /// </summary>
        public byte[] WindowedPixelData(byte[] pixelData)
        {
            // When no window can be applied, the same array that was passed in is returned.
            return DicomReaderTools.CanApplyWindowing(DicomImaging)
                ? DicomReaderTools.WindowedPixelData(DicomImaging, pixelData)
                : pixelData;
        }

        #endregion

        #region Get Evvovik XML

        public XDocument CompositeXml()
        {
            return ExtractXmlFromBinaryTag(
                buffer: DicomEvvovik.CompositeXmlBuffer,
                bufferLength: DicomEvvovik.CompositeXmlBufferLength);
        }

        public XElement ImageXml()
        {
            // Parses the image XML buffer and then extracts its "IMAGE" element through
            // SaveElement.
            return ExtractXmlFromBinaryTag(
                buffer: DicomEvvovik.ImageXmlBuffer,
                bufferLength: DicomEvvovik.ImageXmlBufferLength).SaveElement("IMAGE");
        }

        private static XDocument ExtractXmlFromBinaryTag(object buffer, uint? bufferLength)
        {
            // The raw tag bytes are decoded with Encoding.Default and cut to the declared length
            // by ReadStringFrom. Line breaks are then decoded with DecodeXgLineBreaks, and the
            // result is parsed. A null buffer is passed on as a null string.
            return DicomReaderTools.ReadStringFrom(
                    buffer == null
                        ? null
                        : Encoding.Default.GetString((byte[])buffer), bufferLength)
                .DecodeXgLineBreaks().SaveParse();
        }


        #endregion


        #region Misc

        public string[] GetReferencedVolumeIDs()
        {
            // The sequence tag comes back as XML text. Each "item" element is asked for a series
            // instance UID, and items that yield none are dropped.
            var allIDsInKey = _dcmAccess.GetSequenceTag(0x0008, 0x1115)
                .SaveParse()
                .Descendants("item")
                .Select(DicomReaderTools.TryGetSeriesInstanceUid);

            return allIDsInKey.Where(uid => uid != null).ToArray();
        }

        #endregion
    }
}
