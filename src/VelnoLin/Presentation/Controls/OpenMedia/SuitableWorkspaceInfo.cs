using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>
    /// A workspace that the open media control offers, with its category's texts and icon, whether it can show
    /// the media (asked anew on each call) and whether it is the preferred one.
    /// </summary>
    internal class SuitableWorkspaceInfo : ISuitableWorkspaceInfo
    {
        public SuitableWorkspaceInfo(IMediaWorkspaceBase targetWorkspace, WorkspaceCategoryInfo workspaceCategoryInfo, Func<bool> isSuitable, bool isPrefered)
        {
            TargetWorkspace = targetWorkspace;
            WorkspaceCategoryInfo = workspaceCategoryInfo;
            IsSuitable = isSuitable;
            IsPrefered = isPrefered;
        }

        public IMediaWorkspaceBase TargetWorkspace { get; }

        public WorkspaceCategoryInfo WorkspaceCategoryInfo { get; }

        public Func<bool> IsSuitable { get; }

        public bool IsPrefered { get; }
    }
}
