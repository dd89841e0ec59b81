using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// The media and frames open on the workspaces of the current media session; both lists change when the session
    /// manager changes its current session.
    /// </summary>
    public class CurrentMediaSessionHelper : ICurrentMediaSessionHelper
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        public CurrentMediaSessionHelper(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
            _mediaSessionManager.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(IMediaSessionManager.CurrentMediaSession))
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OpenMediaBaseModels)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OpenMediaFrames)));
                }
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<IMediaBaseModel> OpenMediaBaseModels => OpenWorkspaces.SelectMany(workspace => workspace.Media).Distinct();

        public IEnumerable<IMediaFrameModel> OpenMediaFrames => OpenWorkspaces.SelectMany(workspace => workspace.MediaFrames);

        private IEnumerable<IMediaWorkspaceModel> OpenWorkspaces =>
            _mediaSessionManager.CurrentMediaSession?.OpenMediaWorkspaces ?? Enumerable.Empty<IMediaWorkspaceModel>();
    }
}
