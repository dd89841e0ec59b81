/*
 * Writes the device serial number (0018,1000) and software versions (0018,1020) through a
 * DicomFileWriter. Each setter passes its string through unchanged and skips the call on null.
 */
using DicomFileWrapper;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    public class DicomRadiationGroupWrite
    {
        private readonly DicomFileWriter _dcmAccess;

        public DicomRadiationGroupWrite(DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }

        public string DeviceSerialNumber
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0018, 0x1000, value);
            }
        }

        public string SoftwareVersions
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0018, 0x1020, value);
            }
        }
    }
}
