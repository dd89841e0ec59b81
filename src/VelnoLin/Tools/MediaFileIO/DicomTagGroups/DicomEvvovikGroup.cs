namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the EVVOVIK private tag groups (0x8003, 0x8005, 0x8201)
    /// To give your tag access, create a class, with a constructor that takes a DicomFileReader class as input parameter, and implement property getter/setters for your tags.
    /// The DicomFileReader class has public methods SetTag and GetTag that you can use in the getters and setters:    
    /// </summary>
    public class DicomEvvovikGroup
    {
        /// <summary>
        /// Null when the length tag is absent or not parseable.
        /// </summary>
        public uint?    PrivRawDataArrayLength    => DicomVRConverter.ParseDicomUnsignedLong(_dcmAccess.GetTag(0x8201, 0x1200));

        /// <summary>
        /// The buffer length is stored in a separate tag; nothing here checks it against the array
        /// length.
        /// </summary>
        public byte[]  CompositeXmlBuffer         => (byte[])_dcmAccess.GetTagAsByteArray(0x8005, 0x1030);

        public uint?    CompositeXmlBufferLength  => DicomVRConverter.ParseDicomUnsignedLong(_dcmAccess.GetTag(0x8005, 0x1020));

        /// <summary>
        /// Same private group and elements the write wrapper fills, so a dump written there reads
        /// back here.
        /// </summary>
        public byte[]   ImageXmlBuffer            => (byte[])_dcmAccess.GetTagAsByteArray(0x8003, 0x1030);

        public uint?    ImageXmlBufferLength      => DicomVRConverter.ParseDicomUnsignedLong(_dcmAccess.GetTag(0x8003, 0x1020));



        public DicomEvvovikGroup(DicomFileWrapper.DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileReader _dcmAccess;
    }
}
