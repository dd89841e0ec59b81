/*
 * Exposes a volume panorama frame model through the volume-projection view model. The hiding Model
 * property gives it the panorama type while keeping the value in the base class.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    public class MediaFrameVolPanoramaViewModel : MediaFrameViewModelVolProjection, IMediaFrameVolPanoramaViewModel
    {
        #region Constructors
        public MediaFrameVolPanoramaViewModel(MediaFrameViewModelBaseDIArgs diArgs)
            : base(diArgs)
        {
        }
        #endregion

        #region Public Properties
        public new IMediaFrameVolPanoramaModel Model
        {
            // The as cast yields null, rather than throwing, when the stored model is not an
            // IMediaFrameVolPanoramaModel.
            get { return base.Model as IMediaFrameVolPanoramaModel; }
            set
            {
                base.Model = value;
            }
        }
        #endregion
    }
}
