/*
 * Renders a media item, given by its GUID, as a WPF image source. It fetches the media model,
 * picks a raster image from it, loads it and software-renders it. The resulting bitmap is
 * converted to a BitmapSource. The server module registers it as IViewboxRenderStrategy.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Rendering;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Exposure.Server.Viewsets
{
    class ServerViewboxRenderStrategy : IViewboxRenderStrategy
    {
        private readonly IMediaManager _mediaManager;
        private readonly FenterixRasterImageSoftwareRenderer _fenterixRasterImageSoftwareRenderer;

        public ServerViewboxRenderStrategy(IMediaManager mediaManager, FenterixRasterImageSoftwareRenderer fenterixRasterImageSoftwareRenderer)
        {
            _mediaManager = mediaManager;
            _fenterixRasterImageSoftwareRenderer = fenterixRasterImageSoftwareRenderer;
        }

        public System.Windows.Media.ImageSource Render(Guid rasterImageOrScanGuid)
        {
            var mediaBaseModel = _mediaManager.GetMediaModel<IMediaBaseModel>(rasterImageOrScanGuid);
            // A model that is itself a raster image is used as it is. Otherwise the first raster
            // image among the model and its descendants is taken. First() throws
            // InvalidOperationException when there is none.
            var rasterImage = (mediaBaseModel as IRasterImageModel) ?? mediaBaseModel.MeAndDescendants().OfType<IRasterImageModel>().First();

            rasterImage.Load();

            var renderBitmap = _fenterixRasterImageSoftwareRenderer.Render(rasterImage, true);
            // Converting to BitmapSource is what ties rendering to WPF.
            return renderBitmap.ToBitmapSource();
        }
    }
}
