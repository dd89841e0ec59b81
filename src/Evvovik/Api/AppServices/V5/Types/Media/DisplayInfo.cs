/*
 * Holds the display-related subset of acquisition data: processing hints, exposure quality and
 * optional rotation.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class DisplayInfo
    {
        public ImageProcessingHints ImageProcessingHints { get; set; }

        public ExposureQuality ExposureQuality { get; set; }

        public double? Rotation { get; set; }
    }
}
