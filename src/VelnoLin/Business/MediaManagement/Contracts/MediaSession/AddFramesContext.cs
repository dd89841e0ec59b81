/*
 * Carries a set of IMediaFrameModel frames with an optional source workspace and a flag asking
 * that auto layout be disabled if possible.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class AddFramesContext
    {
        private readonly IMediaWorkspaceBase _sourceWorkspace;

        public AddFramesContext(IReadOnlyCollection<IMediaFrameModel> frames, IMediaWorkspaceBase sourceWorkspace = null, bool tryDisableAutoLayout = false)
        {
            _sourceWorkspace = sourceWorkspace;
            Frames = frames;
            TryDisableAutoLayout = tryDisableAutoLayout;
        }

        public IReadOnlyCollection<IMediaFrameModel> Frames { get; }
        public bool TryDisableAutoLayout { get; }

        /// <summary>
        /// Returns null when no source workspace was given, the constructor default.
        /// </summary>
        public IMediaWorkspaceBase TryGetSourceWorkspace()
        {
            return _sourceWorkspace;
        }
    }
}
