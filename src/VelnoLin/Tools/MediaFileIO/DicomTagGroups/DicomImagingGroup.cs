namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the Image Info tag group (Index: 0x0028) To give your tag access, create a class, with a constructor that takes a DicomFileReader class as input parameter, and implement property getter/setters for your tags. The DicomFileReader class has public methods SetTag and GetTag that you can use in the getters and setters:
    /// </summary>
    public class DicomImagingGroup
    {
        public ushort? SamplesPerPixel
        {
            get
            {
                return DicomVRConverter.ParseDicomUnsignedShortString(_dcmAccess.GetTag(0x28, 0x02));
            }
        }

        public string PhotometricInterpretation
        {
            get
            {
                return _dcmAccess.GetTag(0x28, 0x04);
            }
        }

        public int? NumberOfFrames => DicomVRConverter.ParseDicomIntegerString(_dcmAccess.GetTag(0x28, 0x08));

        public ushort? Rows
        {
            get
            {
                return DicomVRConverter.ParseDicomUnsignedShortString(_dcmAccess.GetTag(0x28, 0x10));
            }
        }

        public ushort? Columns
        {
            get
            {
                return DicomVRConverter.ParseDicomUnsignedShortString(_dcmAccess.GetTag(0x28, 0x11));
            }
        }

        public double[] PixelSpacing
        {
            get
            {
                return DicomVRConverter.ParseVec2D(_dcmAccess.GetTag(0x28, 0x30));
            }
        }

        public double[] ImagerPixelSpacing
        {
            get
            {
                // This reads from group 0x18, not 0x28, even though it sits in the imaging
                // wrapper.
                return DicomVRConverter.ParseVec2D(_dcmAccess.GetTag(0x18, 0x1164));
            }
        }

        public ushort? BitsAllocated => DicomVRConverter.ParseDicomUnsignedShortString(_dcmAccess.GetTag(0x28, 0x100));

        public ushort? BitsStored => DicomVRConverter.ParseDicomUnsignedShortString(_dcmAccess.GetTag(0x28, 0x101));

        /// <summary>
        /// Window center (first value of the tag).
        /// </summary>
        public double? WindowCenter
        {
            get
            {
                string s = _dcmAccess.GetTag(0x28, 0x1050);
                // A missing or empty tag yields null instead of passing an empty string to the
                // parser.
                if (s.IsNullOrEmpty()) return null;

                // The tag may hold several values separated by backslashes; only the first is
                // used, so "40\\80" gives 40.
                return DicomVRConverter.ParseDicomDecimalString(s.Split('\\')[0]);
            }
        }

        /// <summary>
        /// Window width (first value of the tag).
        /// </summary>
        public double? WindowWidth
        {
            get
            {
                string s = _dcmAccess.GetTag(0x28, 0x1051);
                if (s.IsNullOrEmpty()) return null; 

                // Same multi-value rule as the center: "400\\800" gives 400.
                return DicomVRConverter.ParseDicomDecimalString(s.Split('\\')[0]);
            }
        }

        public double? RescaleIntersept => DicomVRConverter.ParseDicomDecimalString(_dcmAccess.GetTag(0x28, 0x1052));

        public double? RescaleSlope => DicomVRConverter.ParseDicomDecimalString(_dcmAccess.GetTag(0x28, 0x1053));

        /// <summary>
        /// Returns the sequence as a string from the reader, not as parsed items.
        /// </summary>
        public string SharedFunctionalGroupSequence => _dcmAccess.GetSequenceTag(0x5200, 0x9229);

        public string VOILUTSequence => _dcmAccess.GetSequenceTag(0x28, 0x3010);

        /// <summary>
        /// Instance number comes from group 0x20 and is returned unparsed as text.
        /// </summary>
        public string InstanceNumber => _dcmAccess.GetTag(0x20, 0x13);

        #region Nested type: Photometric_Interpretation

        public enum Photometric_Interpretation
        {
            RGB,
            MONOCHROME1,
            MONOCHROME2
        }

        #endregion

        public DicomImagingGroup(DicomFileWrapper.DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileReader _dcmAccess;
    }
}
