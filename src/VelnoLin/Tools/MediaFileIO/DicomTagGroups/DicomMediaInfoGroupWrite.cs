/*
 * Writes study timing, equipment and institution attributes into a DICOM file through a
 * DicomFileWriter. Each property is write-only and maps to one tag. Date and time properties pass
 * their DateTime to DicomVRConverter, which produces the text that is written. String properties
 * are written unchanged. Assigning null makes no call, so a tag is only written when a value is
 * supplied.
 */
using DicomFileWrapper;
using System;
namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    public class DicomMediaInfoGroupWrite
    {
        private readonly DicomFileWriter _dcmAccess;

        public DicomMediaInfoGroupWrite(DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }


        public DateTime? StudyDate
        {
            set
            {
                if (value == null) return;

                // Only GenerateDicomDate is applied here. The time of day reaches the file only if
                // StudyTime is set separately, even from the same DateTime.
                _dcmAccess.SetTag(0x0008, 0x0020, DicomVRConverter.GenerateDicomDate(value.Value));
            }
        }

        public DateTime? ContentDate
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x0023, DicomVRConverter.GenerateDicomDate(value.Value));
            }
        }

        public DateTime? AcquisitionDateTime
        {
            set
            {
                if (value == null) return;

                // Date and time are combined into the single tag (0008,002A) through
                // GenerateDicomDateTime, instead of being split across separate date and time
                // tags.
                _dcmAccess.SetTag(0x0008, 0x002A, DicomVRConverter.GenerateDicomDateTime(value.Value));
            }
        }

        public DateTime? StudyTime
        {
            set
            {
                if (value == null) return;

                // This pairs with StudyDate. Both must be set for the file to hold a full study
                // timestamp.
                _dcmAccess.SetTag(0x0008, 0x0030, DicomVRConverter.GenerateDicomTime(value.Value));
            }
        }

        public DateTime? ContentTime
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x0033, DicomVRConverter.GenerateDicomTime(value.Value));
            }
        }

        public string Manufacturer
        {
            set
            {
                if (value == null) return;

                // An empty string is not null, so it is still written. Only null skips the call.
                _dcmAccess.SetTag(0x0008, 0x0070, value);
            }
        }

        public string ReferringPhysiciansName
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x0090, value);
            }
        }

        public string StationName
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x1010, value);
            }
        }

        public string ManufacturerModelName
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x1090, value);
            }
        }

        public string DerivationDescription
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x2111, value);
            }
        }

        public string InstitutionName
        {
            set
            {
                if (value == null) return;

                _dcmAccess.SetTag(0x0008, 0x0080, value);
            }
        }

        public string AccessionNumber
        {
            set
            {
                if (value == null) return;
                
                _dcmAccess.SetTag(0x0008, 0x0050, value);
            }
        }

        public string PositionerType
        {
            set
            {
                if (value == null) return;
                // PositionerType and DetectorType belong to group 0018, while the other tags in
                // this class are in group 0008.
                _dcmAccess.SetTag(0x0018, 0x1508, value);
            }
        }

        public string DetectorType
        {
            set
            {
                if (value == null) return;
                _dcmAccess.SetTag(0x0018, 0x7004, value);
            }
        }

    }
}
