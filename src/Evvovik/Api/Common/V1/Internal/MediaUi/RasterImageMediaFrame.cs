using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.MediaUi
{
    /// <summary>
    /// A frame that exposes a raster image. The image is set once, at construction.
    /// </summary>
    internal class RasterImageMediaFrame : MediaFrame, Api.Common.V1.MediaUi.IRasterImageMediaFrame
    {
        public RasterImageMediaFrame(IRasterImageContainer rasterImage)
        {
            RasterImage = rasterImage;
        }

        public IRasterImageContainer RasterImage { get; private set; }
    }
}
