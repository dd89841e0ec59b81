/*
 * Keeps a thread-safe catalog of workspace prototypes. Registration adds each distinct prototype
 * once and raises an event for it. Readers get snapshot copies, which lookups filter by whether a
 * prototype accepts the media. Instances are created only for prototypes already in the catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Specifies a type for maintaining a media workspace prototype catalog.
    /// </summary>
    public class MediaWorkspaceManager : IMediaWorkspaceManager
    {
        /// <summary>
        /// The synchronization object
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// The logger object
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The workspace catalog
        /// </summary>
        private readonly List<IMediaWorkspacePrototype> _mediaWorkspaceCatalog = new List<IMediaWorkspacePrototype>();

        public MediaWorkspaceManager(ILoggerService loggerService)
        {
            // The logger is keyed by the runtime type, so a derived manager would log under its
            // own name.
            _logger = loggerService.GetLogger(GetType());
        }

        /// <inheritdoc />
        public event EventHandler<WorkspacePrototypeAddedEventArgs> WorkspacePrototypeAdded;

        /// <inheritdoc />
        public IReadOnlyList<IMediaWorkspacePrototype> MediaWorkspaceCatalog
        {
            get
            {
                lock (lockObject)
                {
                    // The copy is made under the lock, so callers enumerate a snapshot and later
                    // registrations cannot disturb them.
                    return _mediaWorkspaceCatalog.ToList();
                }
            }
        }

        /// <inheritdoc />
        public IEnumerable<IMediaWorkspaceBase> FindSuitableCatalogWorkspaces(IEnumerable<IMediaSummaryContainer> media)
        {
            // The snapshot is taken now, but CanAdd runs lazily, once per prototype, when the
            // result is enumerated.
            return MediaWorkspaceCatalog.Where(candidate => candidate.CanAdd(media));
        }

        /// <inheritdoc />
        public IMediaWorkspaceModelInternal GetInstance(IMediaWorkspacePrototype prototype)
        {
            //Check if this is in the catalog
            if (!IsCatalogItem(prototype))
            {
                // Thrown with no message for any prototype not registered here.
                throw new FenterixInvalidOperationException();
            }

            return prototype.GetInstance();
        }

        /// <inheritdoc />
        public void RegisterPrototype(IMediaWorkspacePrototype prototype)
        {
            //Register
            lock (lockObject)
            {
                // A duplicate returns silently, with no log entry and no event.
                if (_mediaWorkspaceCatalog.Contains(prototype))
                {
                    return;
                }

                // A null prototype throws here and is never added.
                _logger.Debug("Registering media workspace: " + prototype.LogicalTypeName);

                _mediaWorkspaceCatalog.Add(prototype);

                var eventHandler = WorkspacePrototypeAdded;
                // Handlers run while the lock is held, so other threads registering or reading the
                // catalog wait until every handler returns.
                eventHandler?.Invoke(this, new WorkspacePrototypeAddedEventArgs(prototype));
            }
        }

        /// <inheritdoc />
        public bool IsCatalogItem(IMediaWorkspaceBase workspaceBase)
        {
            lock (lockObject)
            {
                // Membership is tested by equality against the registered prototypes.
                return _mediaWorkspaceCatalog.Contains(workspaceBase);
            }
        }
    }
}
