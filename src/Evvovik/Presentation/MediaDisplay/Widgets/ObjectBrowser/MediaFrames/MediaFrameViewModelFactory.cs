/*
 * Picks the object browser view model class that matches a media frame's runtime type and hands it
 * the session's current workspace and the UI dispatcher.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames 
{
    public class MediaFrameViewModelFactory
    {
        private readonly IUIDispatcherContext       _uiDispatcher;
        private IMediaSessionManager                _mediaSessionManager;

        public MediaFrameViewModelFactory(IMediaSessionManager mediaSessionManager, IUIDispatcherContext uiDispatcher)
        {
            _mediaSessionManager        = mediaSessionManager;
            _uiDispatcher               = uiDispatcher;
        }


        public ObjectBrowserMediaFrameViewModel ToViewModel(IMediaFrameModel mediaFrameModel)
        {
            // The workspace is read on every call, so each view model is tied to whichever
            // workspace is current when it is created.
            var mediaWorkspace = _mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace;

            // Checks run in order, so a model implementing both volume interfaces gets the 3D view
            // model; anything matching neither falls back to the base view model.
            if (mediaFrameModel is IMediaFrameVol3DModel)
            {
                return new ObjectBrowserMediaFrameVol3DViewModel(mediaFrameModel as IMediaFrameVol3DModel, mediaWorkspace, _uiDispatcher);
            }
            if (mediaFrameModel is IMediaFrameVolSliceProjection)
            {
                return new ObjectBrowserMediaFrameVolSliceProjectionViewModel(mediaFrameModel as IMediaFrameVolSliceProjection, mediaWorkspace, _uiDispatcher);
            }
            return new ObjectBrowserMediaFrameViewModel(mediaFrameModel, mediaWorkspace, _uiDispatcher);
        }

    }
}
