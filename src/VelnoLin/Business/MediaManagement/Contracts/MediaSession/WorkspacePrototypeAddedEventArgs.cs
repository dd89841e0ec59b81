/*
 * Event arguments carrying the IMediaWorkspacePrototype that was added, fixed at construction and
 * read-only.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public class WorkspacePrototypeAddedEventArgs : EventArgs
    {
        public WorkspacePrototypeAddedEventArgs(IMediaWorkspacePrototype workspacePrototype)
        {
            WorkspacePrototype = workspacePrototype;
        }

        public IMediaWorkspacePrototype WorkspacePrototype { get; }
    }
}
