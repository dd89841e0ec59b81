using System;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Raster upload metadata; call Assert before sending.
    /// </summary>
    public class RasterImageAcquisitionInfo
    {
        public RasterImageAcquisitionInfo()
        {}

        /// <summary>
        /// The last three parameters are optional and stay null when omitted; the header,
        /// acquisition info and marker must be set, or Assert throws.
        /// </summary>
        public RasterImageAcquisitionInfo(Guid? patient, string mediaStoragePathWhenNoPatientIsGiven, string scanDescriptor,
            string imageDescriptor, Guid? orderId, bool wasTriggeredByUser, bool isBillingRelevant,
            string[] anatomicRegions, ImageHeader imageHeader, GeneralAcquisitionInfo generalAcquisitionInfo,
            OrientationMarker orientationMarker, ImageProcessingHints imageProcessingHints = null, 
            AutoCorrAcquisitionInfo autoCorrAcquisitionInfo = null, ExposureQuality exposureQuality = null)
        {
            // Null patient means MediaStoragePathWhenNoPatientIsGiven decides where to store the
            // image.
            Patient = patient;
            MediaStoragePathWhenNoPatientIsGiven = mediaStoragePathWhenNoPatientIsGiven;
            ScanDescriptor = scanDescriptor;
            ImageDescriptor = imageDescriptor;
            OrderId = orderId;
            WasTriggeredByUser = wasTriggeredByUser;
            IsBillingRelevant = isBillingRelevant;
            // Null becomes an empty array, so AnatomicRegions is never null after this
            // constructor.
            AnatomicRegions = anatomicRegions ?? new string[0];
            ImageHeader = imageHeader;
            OrientationMarker = orientationMarker;
            // Left null when omitted; the default constructor of ImageProcessingHints is not used
            // here.
            ImageProcessingHints = imageProcessingHints;
            GeneralAcquisitionInfo = generalAcquisitionInfo;
            AutoCorrAcquisitionInfo = autoCorrAcquisitionInfo;
            ExposureQuality = exposureQuality;
        }

        public Guid? Patient { get; set; }

        public string MediaStoragePathWhenNoPatientIsGiven { get; set; }

        public string ScanDescriptor { get; set; }

        public string ImageDescriptor { get; set; }

        public Guid? OrderId { get; set; }

        public bool WasTriggeredByUser { get; set; }

        public bool IsBillingRelevant { get; set; }

        public string[] AnatomicRegions { get; set; }

        public ImageHeader ImageHeader { get; set; }

        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }

        public AutoCorrAcquisitionInfo AutoCorrAcquisitionInfo { get; set; }

        public ExposureQuality ExposureQuality { get; set; }

        public OrientationMarker OrientationMarker { get; set; }

        public ImageProcessingHints ImageProcessingHints { get; set; }

        /// <summary>
        /// Throws on the first null required member, checking ImageHeader first, then
        /// GeneralAcquisitionInfo, then OrientationMarker. Optional members are not checked.
        /// </summary>
        public void Assert()
        {
            AssertNotNull(ImageHeader, nameof(ImageHeader));
            AssertNotNull(GeneralAcquisitionInfo, nameof(GeneralAcquisitionInfo));
            AssertNotNull(OrientationMarker, nameof(OrientationMarker));
        }

        /// <summary>
        /// Throws a plain Exception with the member name, so callers cannot catch a narrower
        /// exception type.
        /// </summary>
        private static void AssertNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new Exception(name + " must not be null.");
            }
        }
    }
}
