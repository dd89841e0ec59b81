/*
 * Pairs an original raster image and its scan summary, both kept by the base container, with a
 * collection of projection containers. The Lazy defers building that collection until Projections
 * is first read, and later reads return the same collection.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    /// <inheritdoc cref="IOriginalRasterImageContainer"/>
    internal class OriginalRasterImageContainer : RasterImageContainer, IOriginalRasterImageContainer
    {
        private readonly Lazy<IReadOnlyCollection<IComputedRasterImageContainer>> _projections;

        /// <summary>
        /// Ctor.
        /// </summary>
        public OriginalRasterImageContainer(
            IRasterImageMediaSummary rasterImage, 
            IScanMediaSummary scan,
            Lazy<IReadOnlyCollection<IComputedRasterImageContainer>> projections) 
            : base(rasterImage, scan)
        {
            _projections = projections;
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<IComputedRasterImageContainer> Projections => _projections.Value;
    }
}
