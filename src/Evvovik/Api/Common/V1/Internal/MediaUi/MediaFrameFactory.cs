using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Api.Common.V1.Internal.Media;
using Evvovik.Api.Common.V1.Media;
using Evvovik.Api.Common.V1.MediaUi;
using Evvovik.Media;

namespace Evvovik.Api.Common.V1.Internal.MediaUi
{
    internal class MediaFrameFactory
    {
        private readonly MediaInfoFactory _mediaInfoFactory;

        public MediaFrameFactory(MediaInfoFactory mediaInfoFactory)
        {
            _mediaInfoFactory = mediaInfoFactory;
        }

        /// <summary>
        /// Only raster image frames are mapped to a concrete frame; every other frame kind becomes
        /// an UnknownMediaFrame.
        /// </summary>
        public IMediaFrame ToApi(IMediaFrameModel that)
        {
            if (that is IMediaFrameRasterImageModel)
                return new RasterImageMediaFrame((IRasterImageContainer) _mediaInfoFactory.ToApi(that.MediaRoot));

            return new UnknownMediaFrame();
        }
    }
}
