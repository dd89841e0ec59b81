/*
 * Holds a raster image summary and a scan summary, both given at construction, and returns them
 * unchanged. RasterImage can be set only inside the class, and the scan is read through
 * TryGetScan.
 */
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    /// <inheritdoc cref="IRasterImageContainer"/>
    internal class RasterImageContainer : IRasterImageContainer
    {
        private readonly IScanMediaSummary _scan;

        /// <summary>
        /// Ctor.
        /// </summary>
        public RasterImageContainer(IRasterImageMediaSummary rasterImage, IScanMediaSummary scan)
        {
            RasterImage = rasterImage;
            _scan = scan;
        }

        /// <inheritdoc/>
        public IRasterImageMediaSummary RasterImage { get; private set; }

        /// <inheritdoc/>
        public IScanMediaSummary TryGetScan() => _scan;
    }
}
