namespace Evvovik.Business.MediaRelocation.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
    using VelnoLin.Business.MediaManagement.Contracts.Locking;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
    using VelnoLin.Shell.Contracts.UserInput;
    using Evvovik.Business.MediaRelocation.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

    /// <summary>
    /// Implementation of IMediaRelocationWorkflow
    /// </summary>
    public class MediaRelocationClientWorkflow : IMediaRelocationWorkflow
    {
        #region Fields

        /// <summary>
        /// The media relocator.
        /// </summary>
        private readonly IMediaRelocator _mediaRelocator;

        /// <summary>
        /// The media summary gateway.
        /// </summary>
        private readonly IMediaSummaryGateway _mediaSummaryGateway;

        /// <summary>
        /// The media summary tree builder.
        /// </summary>
        private readonly IMediaSummaryTreeBuilder _mediaSummaryTreeBuilder;

        /// <summary>
        /// The media summary container builder.
        /// </summary>
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;

        /// <summary>
        /// The media manager.
        /// </summary>
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// The user dialog service
        /// </summary>
        private readonly IUserInputController _userInputController;

        /// <summary>
        /// Defines a lock helper to lock the media afterwards to prevent misslocks
        /// </summary>
        private readonly IMediaLockHelper _mediaLockHelper;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaRelocationClientWorkflow"/> class.
        /// </summary>
        /// <param name="mediaRelocator">
        /// The media relocator.
        /// </param>
        /// <param name="mediaSummaryGateway">
        /// The media summary gateway.
        /// </param>
        /// <param name="mediaSummaryTreeBuilder">
        /// The media summary tree builder.
        /// </param>
        /// <param name="mediaSummaryContainerBuilder">
        /// The media summary container builder.
        /// </param>
        /// <param name="mediaManager">
        /// The media manager.
        /// </param>
        /// <param name="userInputController">
        /// The user input controller.
        /// </param>
        /// <param name="mediaLockHelper">
        /// The media lock helper.
        /// </param>
        public MediaRelocationClientWorkflow(
            IMediaRelocator mediaRelocator,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryTreeBuilder mediaSummaryTreeBuilder,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IMediaManager mediaManager,
            IUserInputController userInputController,
            IMediaLockHelper mediaLockHelper)
        {
            // No argument is checked for null here; a missing dependency only shows up when the
            // workflow runs.
            _mediaRelocator = mediaRelocator;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryTreeBuilder = mediaSummaryTreeBuilder;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _mediaManager = mediaManager;
            _userInputController = userInputController;
            _mediaLockHelper = mediaLockHelper;
        }

        #endregion

        #region IMediaRelocationWorkflow Implementation

        /// <summary>
        /// This method tries to make the given media accessible.
        /// Checks if the given media is really "outsourced". If that's not the case, the media will be returned.
        /// Otherwise a roots tree is built with MediaSummary and TypedMediaSummary. The first one is used for the downloading part.
        /// The typed summaries are important to determine local media management events, in this case MediaRelocatedEvent.
        /// After success tries to recreate the preview images and lock the given media.
        /// </summary>
        /// <param name="media">
        /// The media.
        /// </param>
        /// <returns>
        /// Read-only collection of updated media containers.
        /// </returns>
        public IReadOnlyCollection<IMediaSummaryContainer> TryMakeMediaAccessible(IReadOnlyCollection<IMediaSummaryContainer> media)
        {
            // Build root tree nodes first to determine, if the media really need to be downloaded
            var roots = media.Where(it => it.Info.IsOutsourced).Select(it => it.ContainerContext.ContextRoot).Distinct().ToList();

            // Nothing is outsourced, so the original collection is returned unchanged and no
            // service call is made.
            if (!roots.Any())
            {
                return media;
            }

            // Call media service: Download, extract, etc.
            roots.ForEach(
                outsourcedRoot =>
                {
                    // Each distinct root is relocated once, since Distinct above collapses
                    // containers that share a root.
                    _mediaRelocator.Relocate(outsourcedRoot);
                });

            // Re-load media
            var updatedMedia = this._mediaSummaryGateway.GetSummarySet(roots.Select(it => it.MediaSummary.Guid));

            // Build typed nodes. The typed summary tree needs the summaries with the corrected path information.
            var typedRoots = this._mediaSummaryTreeBuilder.BuildTypedTree(updatedMedia).ToList();

            // Check if one of the summaries is STILL outsourced => don't open
            if (updatedMedia.Summaries.Any(it => it.IsOutsourced))
            {
                // Null, not the input, means some media could not be restored; callers must tell
                // this apart from the unchanged collection returned above.
                return null;
            }

            // Invalidate cache to get media again (we won't update the complete tree, so we have to load it manually)
            foreach (var root in roots)
            {
                // The cache is cleared only after the check for still outsourced media, so a
                // failed restore leaves cached entries as they were.
                _mediaManager.InvalidateCache(root);
            }

            // Lock all media to prevent garbage events from other clients
            using (var lockLease = this._mediaLockHelper.TryLockMedia(typedRoots, true))
            {
                // Maybe some media was deleted silently by a client => display error message and finish workflow
                if (!lockLease.WasSuccessful)
                {
                    // Only the first failed lease is reported, even when several media could not
                    // be locked.
                    throw new FenterixLockMediaException(lockLease.Leases.First(l => !l.WasSuccessful).Anchor);
                }

                // Build media models and refresh preview images
                using (_userInputController.LockWithProgress())
                {
                    // Previews are rebuilt while input is blocked and the lock is held, so no
                    // other client changes the media during the refresh.
                    typedRoots.ForEach(
                        root =>
                        {
                            // Create or recreate thumbnails
                            var model = this._mediaManager.GetMediaModel<IMediaBaseModel>(root.MediaSummary.Guid);
                            // Every node in each tree, the root included, gets its preview created
                            // or refreshed.
                            foreach (var descendant in this._mediaManager.LoadTree(model).MeAndDescendants())
                            {
                                descendant.CreateOrRefreshPreviewImage();
                            }
                        });
                }

                // Build media containers from updated media
                var updatedContainers = typedRoots.SelectMany(it => this._mediaSummaryContainerBuilder.BuildContainer(it)).ToList();

                // Update media containers
                return media.Select(
                    oldContainer =>
                    {
                        // Containers are matched by Info.Hash; one with no updated match keeps its
                        // old entry, so the result always has the same count and order as the
                        // input.
                        var updated = updatedContainers.FirstOrDefault(uc => uc.Info.Hash == oldContainer.Info.Hash);
                        return updated ?? oldContainer;
                    }).ToList();
            }
        }

        #endregion
    }
}
