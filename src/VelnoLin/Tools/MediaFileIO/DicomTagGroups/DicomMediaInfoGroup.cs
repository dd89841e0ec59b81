using System;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the Media Info tag group (Index: 0x0008) To give your tag access, create a class, with a constructor that takes a DicomFileReader class as input parameter, and implement property getter/setters for your tags.The DicomFileReader class has public methods SetTag and GetTag that you can use in the getters and setters: AddTag (tag, tag) GetTag(tag, tag)
    /// </summary>
    public class DicomMediaInfoGroup
    {
        /// <summary>
        /// Image type is returned raw, so multiple backslash-separated values stay in one string.
        /// </summary>
        public string ImageType => _dcmAccess.GetTag(0x8, 0x8);

        /// <summary>
        /// Null when the date tag is absent or cannot be parsed by the converter.
        /// </summary>
        public DateTime? ContentDate => DicomVRConverter.ParseDicomDate(_dcmAccess.GetTag(0x8, 0x23));

        public string Modality => _dcmAccess.GetTag(0x8, 0x60);

        public string Manufacturer => _dcmAccess.GetTag(0x8, 0x70);

        public string ReferringPhysiciansName => _dcmAccess.GetTag(0x8, 0x90);

        public string StationName => _dcmAccess.GetTag(0x8, 0x1010);

        public string DerivationDescription => _dcmAccess.GetTag(0x8, 0x2111);

        public string PrimaryAnatomicStructureSequence => _dcmAccess.GetSequenceTag(0x8, 0x2228);

        /// <summary>
        /// Series number comes from group 0x20 and is returned unparsed as text.
        /// </summary>
        public string SeriesNumber => _dcmAccess.GetTag(0x20, 0x11);

        public DicomMediaInfoGroup(DicomFileWrapper.DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileReader _dcmAccess;
    }
}
