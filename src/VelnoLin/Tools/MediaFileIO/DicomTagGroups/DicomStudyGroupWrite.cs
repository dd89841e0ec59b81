namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the Study tag group (Index: 0x0020) To give your tag access, create a class, with a constructor that takes a DicomFileWriter class as input parameter, and implement property getters and setters for your tags.  The DicomFileWriter class has public methods SetTag that you can use in the getters and setters:
    /// </summary>
    public class DicomStudyGroupWrite
    {
        public string StudyInstanceUID           {
                                                     set
                                                     {
                                                         // Study Instance UID
                                                         if (value != null)
                                                             _dcmAccess.SetTag(0x20, 0x0d, value);
                                                     }
                                                 }

        public string StudyID                    {
                                                     set
                                                     {
                                                         // Study ID aka Examination number
                                                         if (value == null)
                                                             return;
                                                         _dcmAccess.SetTag(0x20, 0x10, value);
                                                     }
                                                 }

        /// <summary>
        /// Write-only wrapper: the properties have no getters, so values cannot be read back
        /// through this class.
        /// </summary>
        public DicomStudyGroupWrite(DicomFileWrapper.DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileWriter _dcmAccess;
    }
}
