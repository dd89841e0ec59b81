/*
 * Hands out three kinds of media frame models, raster image, 3D volume and volume slice, each
 * resolved from the container on first access and then cached. Later reads of the same property
 * return the stored instance instead of resolving again.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using Evvovik.Business.MediaDisplay.Contracts;

namespace Evvovik.Business.MediaDisplay.MediaTemplate
{
    ///<summary>
    ///Represents the MediaFrameHelper
    ///</summary>
    public class MediaFrameHelper : IMediaFrameHelper
    {
        /// <summary>
        /// Source of the lazily created models, set once in the constructor.
        /// </summary>
        private readonly VelnoLin.Tools.Extensions.Container.Contracts.IFenterixContainer _container;
        private IMediaFrameRasterImageModel _mediaFrame2DRasterImageModel;
        private IMediaFrameVol3DModel _mediaFrame3DModel;
        private IMediaFrameVolSliceModel _mediaFrame3DSliceModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFrameHelper"/> class.
        /// </summary>
        public MediaFrameHelper(VelnoLin.Tools.Extensions.Container.Contracts.IFenterixContainer container)
        {
            _container = container;
        }

        ///<summary>
        ///Represents the IMediaFrameRasterImageModel
        ///</summary>
        public IMediaFrameRasterImageModel MediaFrame2DRasterImageModel
        {
            get
            {
                // The container is only asked while the field is still null; a non-null result is
                // stored and returned from then on.
                return _mediaFrame2DRasterImageModel ??
                       (_mediaFrame2DRasterImageModel = _container.Resolve<IMediaFrameRasterImageModel>());
            }
        }


        ///<summary>
        ///Represents the IMediaFrameVol3DModel
        ///</summary>
        public IMediaFrameVol3DModel MediaFrame3DModel
        {
            get
            {
                return _mediaFrame3DModel ??
                       (_mediaFrame3DModel = _container.Resolve<IMediaFrameVol3DModel>());
            }
        }

        ///<summary>
        ///Represents the IMediaFrameVolSliceModel
        ///</summary>
        public IMediaFrameVolSliceModel MediaFrame3DSliceModel
        {
            get
            {
                return _mediaFrame3DSliceModel ??
                       (_mediaFrame3DSliceModel = _container.Resolve<IMediaFrameVolSliceModel>());
            }
        }
    }
}
