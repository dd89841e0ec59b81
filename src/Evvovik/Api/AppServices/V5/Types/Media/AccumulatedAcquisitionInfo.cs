/*
 * Gathers the acquisition blocks of one medium: general, auto-correction, orientation, spatial and
 * material data, plus rotation, processing hints and exposure quality, the three fields
 * DisplayInfo also carries. Each part is a settable reference or nullable value, so any may be
 * null.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class AccumulatedAcquisitionInfo
    {
        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }

        public AutoCorrAcquisitionInfo AutoCorrAcquisitionInfo { get; set; }

        public OrientationMarker OrientationMarker { get; set; }

        public SpatialInformation SpatialInformation { get; set; }

        public SimpleMaterialInformation SimpleMaterialInformation { get; set; }

        public MaterialInformation[] MaterialInformation { get; set; }

        public double? Rotation { get; set; }

        public ImageProcessingHints ImageProcessingHints { get; set; }

        public ExposureQuality ExposureQuality { get; set; }
    }
}
