/*
 * Renders an image source for the id of a raster image or a scan.
 */
using System;
using System.Windows.Media;

namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public interface IViewboxRenderStrategy
    {
        ImageSource Render(Guid rasterImageOrScanGuid);
    }
}
