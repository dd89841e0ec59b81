/*
 * Media summary for a raster image that leaves loading the image data to a delegate supplied by
 * its creator. The shared summary fields go to the MediaSummary base.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    /// <inheritdoc cref="IRasterImageMediaSummary"/>
    internal class RasterImageMediaSummary : MediaSummary, IRasterImageMediaSummary
    {
        private readonly Func<RasterImage> _loadImageData;

        /// <summary>
        /// Ctor.
        /// </summary>
        internal RasterImageMediaSummary(
            Guid guid, 
            string name,
            bool isInitial,
            DateTime acquisitionOrImportTimeStamp, 
            string descriptorLogicalName,
            IEnumerable<string> anatomicRegions,
            Guid patientGuid,
            Func<RasterImage> loadImageData)
            : base(guid, name, isInitial, acquisitionOrImportTimeStamp,
                descriptorLogicalName, anatomicRegions, patientGuid)
        {
            _loadImageData = loadImageData;
        }

        /// <inheritdoc/>
        public RasterImage Load() => _loadImageData();
    }
}
