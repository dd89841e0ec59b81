/*
 * Exposes a fixed set of image tags as typed properties over a shared DCMAccess. Each property
 * reads or writes one tag, addressed by its group and element numbers. No tag values are cached,
 * so every read reflects what the wrapped object holds at that moment.
 */
using DicomWrapper;


namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    public class DicomDxImageGroup
    {
        /// <summary>
        /// Set once by the constructor and never replaced; every property reads and writes through
        /// it.
        /// </summary>
        private DCMAccess _dcmAccess;

        public DicomDxImageGroup(DCMAccess dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }

        public string PixelIntensityRelationship
        {
            get
            {
                return _dcmAccess.GetDcmTagAsString(0x0028, 0x1040);
            }
            set
            {
                // A null assignment is skipped, so the tag keeps its previous value; the string
                // setters below follow the same rule.
                if (value != null)
                {
                    _dcmAccess.SetDcmTagStringValue(0x0028, 0x1040, value);
                }
            }
        }

        public short PixelIntensityRelationshipSign
        {
            get
            {
                return _dcmAccess.GetDcmTagAsInt16(0x0028, 0x1041);
            }
            // Unlike the string setters, this one has no guard, so every assigned value is
            // written.
            set
            {
                _dcmAccess.SetDcmTagInt16Value(0x0028, 0x1041, value);
            }
        }

        public string RescaleType
        {
            get
            {
                return _dcmAccess.GetDcmTagAsString(0x0028, 0x1054);
            }
            set
            {
                if (value != null)
                {
                    _dcmAccess.SetDcmTagStringValue(0x0028, 0x1054, value);
                }
            }
        }

        public string LossyImageCompression
        {
            get
            {
                return _dcmAccess.GetDcmTagAsString(0x0028, 0x2110);
            }
            set
            {
                if (value != null)
                {
                    _dcmAccess.SetDcmTagStringValue(0x0028, 0x2110, value);
                }
            }
        }

        public string BurnedInAnnotation
        {
            get
            {
                return _dcmAccess.GetDcmTagAsString(0x0028, 0x0301);
            }
            set
            {
                if (value != null)
                {
                    _dcmAccess.SetDcmTagStringValue(0x0028, 0x0301, value);
                }
            }
        }
    }
}
