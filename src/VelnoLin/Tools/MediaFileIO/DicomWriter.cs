/*
 * Builds a DICOM dataset through one DicomFileWriter that all seven tag-group properties share, so
 * tags set through a group, the pixel-data setters or the direct tag methods all land in the same
 * dataset. Start empty or from an existing buffer, set tags and pixel data, then save to a file or
 * a memory stream. Dispose releases the shared writer.
 */
using System;
using System.IO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using DicomFileWrapper;
using DicomWrapper;

namespace VelnoLin.Tools.MediaFileIO
{
    public class DicomWriter : IDisposable
    {

        private readonly DicomFileWriter _dcmAccess;
        public DicomImagingGroupWrite DicomImaging { get; private set; }
        public DicomDxImageGroupWrite DicomDxImage { get; private set; }
        public DicomMediaInfoGroupWrite DicomMediaInfo { get; private set; }
        public DicomPatientGroupWrite DicomPatient { get; private set; }
        public DicomRadiationGroupWrite DicomRadiation { get; private set; }
        public DicomStudyGroupWrite DicomStudy { get; private set; }
        public DicomEvvovikGroupWrite DicomEvvovik { get; private set; }

      
        public DicomWriter() : this(new DicomFileWriter())
        {
        }

        /// <summary>
        /// Starts from the tags of a DICOM buffer, e.g. a stored header or its private tags.
        /// </summary>
        public DicomWriter(byte[] dicomBuffer) : this(new DicomFileWriter(dicomBuffer))
        {
        }

        /// <summary>
        /// Both public constructors come here, so every group wrapper is handed the same writer
        /// instance.
        /// </summary>
        private DicomWriter(DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
            DicomImaging = new DicomImagingGroupWrite(_dcmAccess);
            DicomDxImage = new DicomDxImageGroupWrite(_dcmAccess);
            DicomMediaInfo = new DicomMediaInfoGroupWrite(_dcmAccess);
            DicomPatient = new DicomPatientGroupWrite(_dcmAccess);
            DicomRadiation = new DicomRadiationGroupWrite(_dcmAccess);
            DicomStudy = new DicomStudyGroupWrite(_dcmAccess);
            DicomEvvovik = new DicomEvvovikGroupWrite(_dcmAccess);
        }
        
        public void Dispose()
        {
            _dcmAccess.Dispose();
        }

        public byte[] ByteRawData
        {
            set => _dcmAccess.SetPixelDataTagAsBytes(value);
        }

        public byte[] UInt16RawData
        {
            // Both pixel setters take bytes; this one hands them to the word-based pixel-data call
            // instead of the byte-based one.
            set => _dcmAccess.SetPixelDataTagAsWords(value);
        }

        public bool SaveToFile( string filename)
        {
            return _dcmAccess.SaveAsFile(filename);
        }

        public MemoryStream SaveToStream()
        {
            var test = _dcmAccess.SaveAsBuffer();
            // The saved buffer is cast to byte[] and wrapped from offset 0 over its full length,
            // giving a non-resizable stream.
            return new MemoryStream((byte[])test, 0, ((byte[])test).Length);
        }

        public void SetPrivImageXmlDump( string xmlString)
        {
            // A null string throws here. An odd-length string gets a trailing NUL, because DICOM
            // values must have even length; five characters become six.
            if (xmlString.Length % 2 == 1) xmlString = xmlString + "\0";

            // The length tag is set from the padded string, so it matches the stored dump; for a
            // five-character input it is 6.
            DicomEvvovik.PrivImageXmlDumpLength = (uint)xmlString.Length;

            DicomEvvovik.PrivImageXmlDump  = xmlString;
        }

        public void InsertEmptyTag(ushort group, ushort element)
        {
            _dcmAccess.SetTagEmpty(group, element);
        }

        public void SetUInt16Value(ushort group, ushort element, ushort value)
        {
            _dcmAccess.SetTag(group, element, value);
        }

        public void SetStringValue(ushort group, ushort element, string value )
        {
            _dcmAccess.SetTag(group, element, value );
        }

        /// <summary>
        /// itemNum is passed through unchanged; this overload takes groups of tags, and the next
        /// one takes a flat tag array.
        /// </summary>
        public void SetDcmSequence( ushort group, ushort element, int itemNum,
            SequenceGroup[] sequenceGroups)
        {
            _dcmAccess.SetSequenceTags( group, element, itemNum, sequenceGroups);
        }
        public void SetDcmSequence(ushort group, ushort element, int itemNum,
            DicomTag[] sequenceTags)
        {
            _dcmAccess.SetSequenceTag(group, element, itemNum, sequenceTags);
        }

    }
}
