using System;
using Evvovik.Api.AppServices.V3.Types.Patient;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Reply after a raster image was stored.
    /// </summary>
    public class RasterImageAcquiredInfo
    {
        public Guid ScanGuid { get; set; }

        public MediaInfo RasterImageSummary { get; set; }

        public PatientInfo PatientInfo { get; set; }
    }
}
