/*
 * A media frame holding a raster image container, set once at construction and read-only to
 * callers afterwards.
 */
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class RasterImageMediaFrame : MediaFrame, Api.Common.V2.MediaFrame.IRasterImageMediaFrame
    {
        public RasterImageMediaFrame(IRasterImageContainer rasterImage)
        {
            RasterImage = rasterImage;
        }

        public IRasterImageContainer RasterImage { get; private set; }
    }
}
