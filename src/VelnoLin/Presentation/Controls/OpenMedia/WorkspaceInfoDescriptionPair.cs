/*
 * Pairs a workspace UI description set with a suitable-workspace info object; neither settable
 * property is checked, so either may be null.
 */
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    internal class WorkspaceInfoDescriptionPair
    {
        public WorkspaceUiDescriptionSet Description { get; set; }
        public ISuitableWorkspaceInfo WorkspaceInfo { get; set; }
    }
}
