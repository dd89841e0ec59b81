namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the Patient tag group (0x0010): To give your tag access, create a class, with a constructor that takes a DicomFileReader class as input parameter, and implement property getter/setters for your tags.The DicomFileReader class has public methods SetTag and GetTag that you can use in the getters and setters
    /// </summary>
    public class DicomPatientGroup
    {
        public string PatientsName        {
                                            get
                                            {
                                                return _dcmAccess.GetTag(0x10, 0x10);
                                            }
        }

        public Sex PatientsSex            {
                                            get
                                            {
                                                string sx = _dcmAccess.GetTag(0x10, 0x40);
                                                // Only exact "M" and "F" map to a sex; lowercase,
                                                // "O", empty or missing all become Unknown.
                                                return sx == "M" ? Sex.Male : sx == "F" ? Sex.Female : Sex.Unknown;
                                            }
        }

        #region Nested type: Sex

        public enum Sex
        {
            /// <summary>
            /// Unknown is the first member, so a default Sex value is Unknown.
            /// </summary>
            Unknown,
            Male,
            Female
        }

        #endregion

        public DicomPatientGroup(DicomFileWrapper.DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileReader _dcmAccess;
    }
}
