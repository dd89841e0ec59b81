namespace Evvovik.MediaStorage.RawInfo
{
    /// <summary>
    /// Raw info for DICOM data
    /// </summary>
    public class DicomRawInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DicomRawInfo() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public DicomRawInfo(byte[] dicomHeader, DicomHeaderType headerType)
        {
            // A null or empty header leaves both properties at their defaults, so HeaderType stays
            // the enum's default value instead of the one passed in.
            if (dicomHeader != null && dicomHeader.Length > 0)
            {
                DicomHeader = dicomHeader;
                HeaderType = headerType;
            }
        }

        /// <summary>
        /// Serialized data of a DICOM file
        /// </summary>
        public byte[] DicomHeader { get; set; }

        /// <summary>
        /// Type of the provided header
        /// </summary>
        public DicomHeaderType HeaderType { get; set; }
    }
}
