/*
 * Writes patient identification attributes, mostly in DICOM group 0010, through a DicomFileWriter.
 * Strings are passed unchanged, dates and times go through DicomVRConverter, and the sex enum is
 * mapped to a one-letter code. Assigning null skips the write for every property except the birth
 * date, where null writes the tag as empty.
 */
using DicomFileWrapper;
using System;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    public class DicomPatientGroupWrite
    {
        private readonly DicomFileWriter _dcmAccess;

        public DicomPatientGroupWrite(DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }

        public string PatientsName
        {
            set
            {
                if (value == null) return;
                // The name is not reformatted here. It must already be in the form the file should
                // hold.
                _dcmAccess.SetTag(0x0010, 0x0010, value);
            }
        }

        public string PatientID
        {
            set
            {
                if (value == null) return;
                _dcmAccess.SetTag(0x0010, 0x0020, value);
            }
        }

        /// <summary>
        /// Other Patient IDs (0010,1000).
        /// </summary>
        public string OtherPatientIDs
        {
            set
            {
                if (value == null) return;
                _dcmAccess.SetTag(0x0010, 0x1000, value);
            }
        }

        public DateTime? PatientsBirthDate
        {
            set
            {
                if (value == null)
                {
                    // A null birth date writes the tag with no value instead of skipping it. This
                    // lets a caller blank the birth date explicitly.
                    _dcmAccess.SetTagEmpty(0x0010, 0x0030);
                    return;
                }

                _dcmAccess.SetTag(0x0010, 0x0030, DicomVRConverter.GenerateDicomDate(value.Value));
            }
        }

        public DateTime? PatientsBirthTime
        {
            set
            {
                if (value == null) return;

                // A null birth time still skips the write. Clearing the birth date therefore does
                // not touch the birth-time tag.
                _dcmAccess.SetTag(0x0010, 0x0032, DicomVRConverter.GenerateDicomTime(value.Value));
            }
        }

        /// <summary>
        /// Male maps to "M" and Female to "F"; any other value writes the tag as an empty string.
        /// Null writes nothing.
        /// </summary>
        public Sex? PatientsSex
        {
            set
            {
                if (value == null) return;

                var strValue = string.Empty;
                if(value != null)
                    switch (value)
                    {
                        case Sex.Male:
                            strValue = "M";
                            break;
                        case Sex.Female:
                            strValue = "F";
                            break;
                    }
                _dcmAccess.SetTag(0x0010, 0x0040, strValue);
            }
        }

    }
}
