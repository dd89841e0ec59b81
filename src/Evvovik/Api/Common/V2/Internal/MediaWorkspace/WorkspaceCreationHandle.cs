/*
 * Token returned by WorkspaceRegistrar.RegisterWorkspaceType. It carries the registered
 * configuration, which WorkspaceFactory later uses as the key to find the prototype.
 */
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    internal class WorkspaceCreationHandle : IWorkspaceCreationHandle
    {
        public WorkspaceCreationHandle(
            WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            WorkspaceTypeConfiguration = workspaceTypeConfiguration;
        }

        public WorkspaceTypeConfiguration WorkspaceTypeConfiguration { get; }
    }
}
