/*
 * Keeps a read-only catalog of workspace prototypes, raises an event when a prototype is added,
 * and creates live internal workspace instances from a prototype.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    public interface IMediaWorkspaceManager
    {
        event EventHandler<WorkspacePrototypeAddedEventArgs> WorkspacePrototypeAdded;

        IReadOnlyList<IMediaWorkspacePrototype> MediaWorkspaceCatalog { get; }

        /// <summary>
        /// Once the workspace is registered, it won't be registered again.
        /// </summary>
        void RegisterPrototype(IMediaWorkspacePrototype prototype);

        IMediaWorkspaceModelInternal GetInstance(IMediaWorkspacePrototype prototype);

        /// <summary>
        /// Tells whether the given workspace is a catalog prototype rather than an opened instance.
        /// </summary>
        bool IsCatalogItem(IMediaWorkspaceBase workspace);
    }
}
