/*
 * Maps a workspace logical type name to an icon source; the lookup falls back to a default.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    public interface IMediaSessionIconRegistrar
    {
        void RegisterIconForWorkspaceType(string workspaceLogicalTypeName, Uri iconSource);
        Uri GetIconForWorkspaceTypeOrDefault(string workspaceLogicalTypeName);
    }
}
