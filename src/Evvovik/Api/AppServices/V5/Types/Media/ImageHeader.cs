/*
 * Gives an image's pixel dimensions and format; physical pixel sizes are nullable and may be
 * unknown.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public class ImageHeader
    {
        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public PixelFormat PixelFormat { get; set; }

        public double? PhysicalPixelSizeX { get; set; }

        public double? PhysicalPixelSizeY { get; set; }
    }
}
