namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the Media Info tag group (Index: 0x0002) To give your tag access, create a class, with a constructor that takes a DicomFileReader class as input parameter, and implement property getter/setters for your tags.The DicomFileReader class has public methods SetTag and GetTag that you can use in the getters and setters: 
    /// </summary>
    public class DicomImplementationGroup
    {
        /// <summary>
        ///  (0x0002, 0x0012),	"Implementation Class UID"	 Uniquely identifies the implementation which wrote this file and its content.
        /// </summary>
        public string ImplementationClassUID => _dcmAccess.GetTag(0x2, 0x12);

        /// <summary>
        /// (0x0002, 0x0013),	"Implementation Version Name" A string that identifies the implementation version of the SOP Class implementation.
        /// </summary>
        public string ImplementationVersionName => _dcmAccess.GetTag(0x2, 0x13);

        /// <summary>
        /// Both properties read group 0x0002, the file meta information, not the dataset groups.
        /// </summary>
        public DicomImplementationGroup(DicomFileWrapper.DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileReader _dcmAccess;
    }
}
