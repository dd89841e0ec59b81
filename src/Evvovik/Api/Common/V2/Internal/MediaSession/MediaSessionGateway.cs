/*
 * Builds a read-only snapshot of the current media session for API callers. The snapshot holds the
 * session's Guid and title, the current patient from application state, and one workspace snapshot
 * for each open workspace in the matching category. Each workspace snapshot lists its frames,
 * converted by the frame snapshot converter and paired with their X and Y positions. Nothing is
 * cached, so every call reads the session manager and application state again.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Api.Common.V2.Internal.MediaFrame;
using Evvovik.Api.Common.V2.MediaSession;
using Evvovik.Api.Common.V2.MediaWorkspace;
using Evvovik.Api.Common.V2.Shell;
using IMediaSessionManager = VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaSessionManager;

namespace Evvovik.Api.Common.V2.Internal.MediaSession
{
    /// <inheritdoc cref="IMediaSessionGateway"/>
    internal class MediaSessionGateway : IMediaSessionGateway
    {
        private readonly MediaFrameSnapshotConverter _mediaFrameSnapshotConverter;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IApplicationState _applicationState;

        public MediaSessionGateway(
            MediaFrameSnapshotConverter mediaFrameSnapshotConverter,
            IMediaSessionManager mediaSessionManager, 
            IApplicationState applicationState)
        {
            _mediaFrameSnapshotConverter = mediaFrameSnapshotConverter;
            _mediaSessionManager = mediaSessionManager;
            _applicationState = applicationState;
        }

        /// <inheritdoc/>
        public MediaSessionSnapshot TryGetSessionSnapshot()
        {
            // CurrentMediaSession is read here, not GetOrCreateCurrentMediaSession, so asking for
            // a snapshot never creates a session.
            IMediaSessionModel currentSession = _mediaSessionManager.CurrentMediaSession;
            //session == null if logout.
            if (currentSession == null) return null;

            // Only workspaces whose category name is exactly "Evvovik" are reported; all others
            // are left out of the snapshot.
            var workspaceSnapshots = currentSession.OpenMediaWorkspaces
                .Where(it => it.LogicalCategoryName == "Evvovik")
                .Select(BuildWorkspace)
                .ToList();

            // The patient is passed to the snapshot as TryGetCurrentPatient returns it, with no
            // check.
            var currentPatient = _applicationState.TryGetCurrentPatient();
            var snapshot = new MediaSessionSnapshot(
                currentSession.Guid,
                currentSession.Title,
                workspaceSnapshots,
                currentPatient);
            return snapshot;
        }

        private MediaWorkspaceSnapshot BuildWorkspace(IMediaWorkspaceModel fenterixWorkspace)
        {
            // Frames keep the order of MediaFrames, and each position is copied into a WPF Point
            // from the frame's X and Y.
            var frames = fenterixWorkspace.MediaFrames.Select(f =>
                new FrameInWorkspace(_mediaFrameSnapshotConverter.ToApi(f), new System.Windows.Point(f.X, f.Y))).ToList();
                        
            return new MediaWorkspaceSnapshot(fenterixWorkspace.Guid, frames);
        }
    }
}
