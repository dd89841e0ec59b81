/*
 * Maps a business-layer media frame model to its API form. A raster image frame model becomes a
 * RasterImageMediaFrame around its converted media root, and any other model becomes an
 * UnknownMediaFrame.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class LoadedMediaFrameFactory
    {
        private readonly MediaContainerFactory _mediaContainerFactory;

        public LoadedMediaFrameFactory(MediaContainerFactory mediaContainerFactory)
        {
            _mediaContainerFactory = mediaContainerFactory;
        }

        public IMediaFrame ToApi(IMediaFrameModel that)
        {
            if (that is IMediaFrameRasterImageModel)
                return new RasterImageMediaFrame((IRasterImageContainer) _mediaContainerFactory.ToApi(that.MediaRoot));

            return new UnknownMediaFrame();
        }
    }
}
