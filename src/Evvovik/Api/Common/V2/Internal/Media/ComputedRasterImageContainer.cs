/*
 * Holds a computed raster image along with the original image it was derived from. The image and
 * scan summaries go to the base class, and the original image is created only when it is first
 * read.
 */
using System;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    class ComputedRasterImageContainer : RasterImageContainer, Evvovik.Api.Common.V2.Media.IComputedRasterImageContainer
    {
        private readonly System.Lazy<Evvovik.Api.Common.V2.Media.IOriginalRasterImageContainer> _originalRasterImage;
        public ComputedRasterImageContainer(Evvovik.Api.Common.V2.Media.IRasterImageMediaSummary rasterImage, Evvovik.Api.Common.V2.Media.IScanMediaSummary scan, System.Lazy<Evvovik.Api.Common.V2.Media.IOriginalRasterImageContainer> originalRasterImage) : base(rasterImage, scan)
        {
            _originalRasterImage = originalRasterImage;
        }

        public Evvovik.Api.Common.V2.Media.IOriginalRasterImageContainer OriginalRasterImage => _originalRasterImage.Value;
    }
}
