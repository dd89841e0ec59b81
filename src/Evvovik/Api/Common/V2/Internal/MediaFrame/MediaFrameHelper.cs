/*
 * Finds a media frame model by GUID among the frames of every open workspace in the current media
 * session.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class MediaFrameHelper
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        public MediaFrameHelper(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
        }

        public VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel GetOpenMediaFrameModel(Guid fenterixFrameGuid)
        {
            // Workspaces are searched in order and the first frame with a matching GUID wins; null
            // comes back when no open workspace holds such a frame, so callers must check for it.
            VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel iMediaFrameModel = (from w in _mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces
                                                                                                            from f in w.MediaFrames
                                                                                                            where f.Guid == fenterixFrameGuid
                                                                                                            select f).FirstOrDefault();
            return iMediaFrameModel;
        }  
    }
}
