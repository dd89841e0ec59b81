/*
 * Describes one workspace in a session summary by its type name only.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public class MediaWorkspaceSummary
    {
        public MediaWorkspaceSummary(string workspaceType)
            
        {
            WorkspaceType = workspaceType;
        }

        public string WorkspaceType { get; private set; }
    }
}
