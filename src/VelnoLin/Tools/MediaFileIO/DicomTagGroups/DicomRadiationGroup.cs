namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the Radation tag group To give your tag access, create a class, with a constructor that takes a DicomFileReader class as input parameter, and implement property getter/setters for your tags.The DicomFileReader class has public methods SetTag and GetTag that you can use in the getters and setters
    /// </summary>
    public class DicomRadiationGroup
    {
        /// <summary>
        /// (0x18, 0x115E)  "Image and Fluoroscopy Area Dose Product" Area dose product (DAP) [cGy⋅cm2]
        /// </summary>
        public double? ImageAndFluoroscopyAreaDoseProduct      => DicomVRConverter.ParseDicomDecimalString(_dcmAccess.GetTag(0x18, 0x115E));
        
        /// <summary>
        /// (0x18, 0x50)  "Slice Thickness"	     Slice Thickness [mm]
        /// </summary>
        public double? SliceThickness => DicomVRConverter.ParseDicomDecimalString(_dcmAccess.GetTag(0x18, 0x50));
        
        /// <summary>
        /// (0x18, 0x60)  "KVP"                  X-ray tube voltage [kV]
        /// </summary>
        public double? KVp => DicomVRConverter.ParseDicomDecimalString(_dcmAccess.GetTag(0x18, 0x60));

        /// <summary>
        /// Returned as stored, without trimming or parsing.
        /// </summary>
        public string DeviceSerialNumber => _dcmAccess.GetTag(0x18, 0x1000);

        public string SoftwareVersions => _dcmAccess.GetTag(0x18, 0x1020);

        /// <summary>
        /// (0x18, 0x1150)  "Exposure Time"	     Duration of X-ray exposure [msec]
        /// </summary>
        public int? ExposureTime => DicomVRConverter.ParseDicomIntegerString(_dcmAccess.GetTag(0x18, 0x1150));

        /// <summary>
        /// (0x18, 0x1151)  "X-ray Tube Current" X-ray tube current [mA]
	    /// </summary>
        public int? XRayTubeCurrent => DicomVRConverter.ParseDicomIntegerString(_dcmAccess.GetTag(0x18, 0x1151));

        /// <summary>
        /// Read-only wrapper; each property reads the tag anew on every access.
        /// </summary>
        public DicomRadiationGroup(DicomFileWrapper.DicomFileReader dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileReader _dcmAccess;
    }
}
