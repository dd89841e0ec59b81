namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Tools;
    using VelnoLin.Tools.ActionQuery;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Memory;
    using VelnoLin.Tools.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
    using VelnoLin.Tools.Extensions.Logging;
    using Evvovik.Business.Imaging3D.Contracts;
    using Evvovik.Business.MediaDisplay.Contracts;
    using Evvovik.MediaDisplay.Resources;
    using Evvovik.Presentation.MediaDisplay.Contracts;
    using Evvovik.Sidexis.Business.Common;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Viewsets;
    using Evvovik.Sidexis.Common.Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;

    /// <summary>
    /// Represents an instance of the <see cref="ILightDeskWorkspaceModel"/> interface.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        /// <summary>
        /// Replaces the given frame properly within the workspace.
        /// </summary>
        /// <param name="oldFrame">The frame being removed.</param>
        /// <param name="newFrame">The frame being added.</param>
        protected override void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame)
        {
            // perform (all in one pass):
            //  * replace frames in placeholders
            //  * replace frames in media frames
            ExecuteWithProcessLock(data =>
            {
                // iterate workspace tree: replace frames in placeholders
                RepresentationTree.Traverse((treeNode, input, output) =>
                {
                    // Only placeholders that hold exactly the old frame are pointed to the new
                    // one; empty placeholders are skipped.
                    if (treeNode.Data?.Frame != null && treeNode.Data.Frame == oldFrame)
                        treeNode.Data.Frame = newFrame;
                }, newFrame, oldFrame);
                return null;
            }, null);

            // replace frames in media frames
            using (MediaFramesInternal.BeginBulkChange())
            {
                // The position is read before the removal, so the new frame goes back into the
                // same slot and the frame order stays the same.
                var index = MediaFramesInternal.IndexOf(oldFrame);

                MediaFramesInternal.Remove(oldFrame);
                MediaFramesInternal.Insert(index, newFrame);
            }

            // keep planar slice display focus setting
            if (oldFrame.GetMFType() is MFTypePlanarSlice && newFrame.GetMFType() is MFTypePlanarSlice)
            {
                // Display focus is carried over only when both the old and new frames are planar
                // slices; for any other pair the new frame keeps its own focus.
                newFrame.SetDisplayFocus(oldFrame.DisplayFocus);
            }
        }

        /// <summary>
        /// Returns the name which is used to determine which type of data is stored. It is the logical 'type name' of the workspace, 
        /// not the concrete type name of the prototype/instance model.
        /// </summary>
        protected override string GetLogicalTypeNameForPersistence()
        {
            // This string is the key for the stored data; changing it changes which stored data is
            // matched to this workspace.
            return "Lightdesk";
        }

        /// <summary>
        /// Called when the an interaction has changed
        /// </summary>
        /// <param name="oldInteraction">Old Interaction object</param>
        /// <param name="newInteraction">New Interaction object</param>
        protected override void InteractionContextChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            // The handler is removed from the old interaction before it is added to the new one,
            // so a frame never receives InteractionFinished from both.
            oldInteraction.InvokeOnInstanceIfNotNull(item => item.InteractionFinished -= InteractionFinished);
            newInteraction.InvokeOnInstanceIfNotNull(item => item.InteractionFinished += InteractionFinished);

            // The maximized frame is updated on its own as well as the frames in MediaFrames.
            ProtectedMaximizedFrame?.SetInteraction(newInteraction);
            MediaFrames.ForEach(item => item.SetInteraction(newInteraction));
        }

        /// <summary>
        /// Called before <see cref="IMediaWorkspaceModelInternal.RestoreFrames"/> is performed.
        /// </summary>
        /// <param name="infosList"></param>
        protected override void OnBeforeRestoringFrames(IReadOnlyCollection<FrameRestorationResult> infosList)
        {
            // if a layout was requested but not yet executed, finish it (the restored frames are already properly positioned)
            UpdateLayoutState(state => LayoutState.Requested == state ? LayoutState.Completed : state);
        }

        /// <summary>
        /// Called before the DTO is performed.
        /// </summary>
        protected override void OnBeforeToDto()
        {
            base.OnBeforeToDto();

            // Make sure the workspace is not maximized when the DTO operation is performed
            PerformMaximizeFrame(null);
        }

        /// <summary>
        /// Called when the restored frames were added to the workspace. Once this method is called, the frames are available via the workspace
        /// </summary>
        /// <param name="validFrames"></param>
        protected override void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
            // nothing to do here.
        }

        /// <summary>
        /// adds new MediaFrame objects to the workspace
        /// </summary>
        /// <param name="media">collection of media instances to be handled in this method</param> 
        /// <param name="anchor">anchor point where the new frames are added</param>
        /// <param name="centeredAnchor">States if the given anchor is the top left corner or the center of the frame</param>
        /// <param name="frames">The added frames</param>
        public virtual void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor, out IEnumerable<IMediaFrameModel> frames)
        {
            // AutoRequestLayout is read once, before the lock is taken, and the value is handed to
            // PerformAdd so the whole add uses one layout decision.
            var enforceLayout = AutoRequestLayout;
            // ExecuteWithProcessLock returns an object, so the frames produced by PerformAdd are
            // cast back here.
            frames = (IEnumerable<IMediaFrameModel>)ExecuteWithProcessLock(data => PerformAdd(media, anchor, centeredAnchor, enforceLayout), null);
        }

        /// <summary>
        /// demaximizes the current frame
        /// </summary>
        public virtual void DemaximizeFrame()
        {
            ExecuteWithProcessLock(data => { PerformMaximizeFrame(null); return null; }, null);
        }

        /// <summary>
        /// maximizes a frame inside the workspace; if null is passed the method places the current frame 
        /// inside the workspace again
        /// </summary>
        /// <param name="frame">MediaFrame to be maximized </param>
        public virtual void MaximizeFrame(IMediaFrameModel frame)
        {
            ExecuteWithProcessLock(data => { PerformMaximizeFrame(frame); return null; }, null);
        }

        /// <summary>
        /// Adds MediaBaseModel objects (represented by a collection of <see cref="IMediaSummaryContainer"/>) to the workspace and creates
        /// their associated frames. All nonviewset frames are then layouted automatically to fullfil active constraints.
        /// <remarks>For the time being new frames are added after the general added process has been finished (workspace instance has been added).</remarks>
        /// </summary>
        /// <param name="media">collection of meda instances to be handled in this method</param> 
        /// <exception cref="ArgumentNullException">Is thrown if the method is called with a null argument.</exception>
        public override void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            IEnumerable<IMediaFrameModel> frames;
            Add(media, out frames);
        }


        /// <summary>
        /// Adds MediaBaseModel objects (represented by a collection of <see cref="IMediaSummaryContainer"/>) to the workspace and creates
        /// their associated frames. All nonviewset frames are then layouted automatically to fulfill active constraints.
        /// </summary>
        /// <param name="media">Collection of media instances to be handled in this method</param> 
        /// <param name="frames">The added frames</param>
        /// <exception cref="ArgumentNullException">Is thrown if the method is called with a null argument.</exception>        
        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            var currentFrame = CurrentMediaFrame;
            // With no current frame, new frames are anchored at (0,0). Otherwise they are shifted
            // from the current frame. For example, a frame at X=100 gives an anchor X of 100 +
            // DefaultPositioningOffsetXDirection.
            var anchor = currentFrame == null
                ? new Point()
                : new Point(currentFrame.X + DefaultPositioningOffsetXDirection, currentFrame.Y + DefaultPositioningOffsetYDirection);
            // The anchor built here is always a top-left corner, never a center.
            Add(media, anchor, false, out frames);
        }

        /// <summary>
        /// Adds new MediaFrame objects to the workspace
        /// </summary>
        /// <param name="addFramesContext">Object providing context for the addition operation</param>
        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            frames = (IEnumerable<IMediaFrameModel>)ExecuteWithProcessLock(data => PerformAdd(addFramesContext), null);
        }

        /// <summary>
        /// Calculates the estimated memory cost token for adding the specified media to the workspace.
        /// <remarks>The memory cost of the new <see cref="IMediaFrameModel">frames</see> is only estimated for the time being.</remarks>
        /// </summary>
        /// <param name="media">Collection of media instances for which should be calculated the estimated memory cost.</param>
        /// <returns><see cref="MemCostToken">Memory cost token</see> if the memory cost calculation was successful, otherwise null.</returns>
        /// <exception cref="ArgumentNullException">Is thrown if the method is called with a null argument</exception>
        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            // The media is turned into a list once because CanAdd enumerates it and the projection
            // below enumerates it again.
            var mediaList = media as IList<IMediaSummaryContainer> ?? media.ToList();

            if (!CanAdd(mediaList))
            {
                // When the media cannot be added, an empty sequence comes back rather than null.
                return Enumerable.Empty<MemCostToken>();
            }

            // This projection is lazy: the media models are looked up and the costs worked out
            // only when the caller enumerates the result.
            return mediaList
                .Select(item => MediaManager.GetMediaModel<IMediaBaseModel>(item.Info.Guid))
                .SelectMany(item => MediaFrameFactory.CalcMemCostCreateFrame(item));
        }

        /// <summary>
        /// Returns whether the given <paramref name="mediaSummaryContainers"></paramref> can be added as new media to this light desk.
        /// </summary>
        /// <param name="mediaSummaryContainers">The candidates of media to be added to the light desk.</param>
        /// <returns><b>True</b> if the given <paramref name="mediaSummaryContainers"/> can be added.</returns>
        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            IMediaWorkspacePrototypeExternalDependency prototypeExternalDependency;
            IMediaWorkspaceInstanceExternalDependency instanceExternalDependency;
            // Both dependencies are copied under the lock and used outside it, so every check
            // below sees the same pair even if they are replaced at the same time.
            lock (Lock)
            {
                prototypeExternalDependency = ProtectedPrototypeExternalDependency;
                instanceExternalDependency = ProtectedInstanceExternalDependency;
            }
            // count how many viewsets are already represented
            var countHelper = new Dictionary<int, int>
            {
                { 0, 0 }
            };
            RepresentationTree.Traverse((treeNode, input, output) =>
            {
                // A null node or null data counts as "not a viewset" and leaves the count
                // unchanged.
                countHelper[0] = (treeNode?.Data?.RepresentsViewset() ?? false)
                    ? countHelper[0] + 1
                    : countHelper[0];
            }, countHelper, countHelper);

            // The input is turned into a list once because it is enumerated several times below; a
            // lazy sequence would otherwise be re-evaluated each time.
            var containerList = mediaSummaryContainers as IList<IMediaSummaryContainer> ?? mediaSummaryContainers.ToList();
            var viewsetContainers = containerList.OfType<IViewsetContainer>().ToList();
            // Viewset containers are split off here, so only non-viewset items go to the frame
            // factory and to the prototype and instance checks. Viewsets are checked only against
            // the count.
            var containersToCheck = containerList.Where(mediaItem => !viewsetContainers.Contains(mediaItem)).ToList();

            /* If adding non-viewset items is not possible, adding already is rejected. */
            if (!containersToCheck.All(mediaItem => MediaFrameFactory.CanCreateFrame(mediaItem)))
            {
                return false;
            }

            // check against prototype if exists.
            if (prototypeExternalDependency != null && !prototypeExternalDependency.CanAdd(containersToCheck))
            {
                return false;
            }
            // check against instance if exists.
            if (instanceExternalDependency != null && !instanceExternalDependency.CanAdd(containersToCheck))
            {
                return false;
            }
            // check max viewsets
            return (viewsetContainers.Count == 0 ||
                    (prototypeExternalDependency == null && instanceExternalDependency == null) &&
                    !(viewsetContainers.Count + countHelper[0] > MaximumNumberOfSupportedViewsets));
        }

        /// <summary>
        /// Returns whether or not the given frame can be changed to a display of type <paramref name="newMediaFrameType"/>.
        /// For changing <see cref="IMediaFrameVolProjection"/>s the projection must be different and compatible to the given
        /// <paramref name="newMediaFrameType"/>. Non-volume projection frames cannot be changed.
        /// </summary>
        /// <param name="frameToChange">The frame that is addressed to change.</param>
        /// <param name="newMediaFrameType">Determines the type to which the frame shall be changed.</param>
        /// <returns>True if the frame can be changed.</returns>
        public override bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MFType newMediaFrameType)
        {
            return CanChangeVolumeProjectionFrame(frameToChange, newMediaFrameType);
        }

        /// <summary>
        /// Checks if this lightdesk can be removed or closed.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<QueryObjection> CanCloseQuery()
        {
            IMediaWorkspaceInstanceExternalDependency instance = InstanceExternalDependency;

            // When there is no instance dependency, only the base objections are returned.
            return base.CanCloseQuery().Concat(instance?.CanCloseQuery() ?? VelnoLin.Tools.ActionQuery.QueryObjection.None);
        }

        /// <summary>
        /// Checks if the given frames can be removed.
        /// This will be rejected if the overlay is in use, the general implementation, and the instance is.
        /// </summary>
        /// <param name="frames">The frames to be removed</param>
        /// <returns>The information given by the instantiated workspace model</returns>
        public override IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            IList<IMediaFrameModel> frameList = frames as IList<IMediaFrameModel> ?? frames.ToList();

            IMediaWorkspaceInstanceExternalDependency instance;
            bool overlayInUse;
            // The dependency and the overlay flag are read together under the lock. The queries
            // then run outside it.
            lock (Lock)
            {
                instance = ProtectedInstanceExternalDependency;
                overlayInUse = ProtectedIsOverlayInUse;
            }

            var canRemove = base.CanRemoveQuery(frameList).Concat(instance?.CanRemoveQuery(frameList) ?? QueryObjection.None);
            // An overlay in use for user input adds a rejection on top of the base and instance
            // objections.
            return canRemove.Concat(overlayInUse
                ? new QueryRejection("Overlay is currently in use for user input.").AsEnumerable<QueryObjection>()
                : VelnoLin.Tools.ActionQuery.QueryObjection.None);
        }

        /// <summary>
        /// Gets all <see cref="ISessionPersistenceAware"/>'s making up this workspace.
        /// </summary>
        /// <returns>Array of <see cref="ISessionPersistenceAware"/>s.</returns>
        public override IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            // Placeholder and layout-constraint objects come after the base objects, in the order
            // of the collections.
            return base.GetPersistenceObjects()
                .Concat(Placeholders
                            .Aggregate(new List<ISessionPersistenceAware>(),
                                       (list, placeholder) => { list.AddRange(placeholder.GetPersistenceObjects()); return list; }))
                .Concat(LayoutConstraints
                            .Aggregate(new List<ISessionPersistenceAware>(),
                                       (list, placeholder) => { list.AddRange(placeholder.GetPersistenceObjects()); return list; }));
        }

        /// <summary>
        /// Releases all unmanaged components.
        /// </summary>
        public override void OnClosed()
        {
            // The instance dependency is closed first and then cleared, so it is not closed a
            // second time.
            InstanceExternalDependency?.OnClosed();
            InstanceExternalDependency = null;

            // The viewset broker handler is removed so a closed workspace no longer reacts to
            // viewset changes.
            ViewsetChangedBroker.Changed -= HandleViewsetChanged;

            base.OnClosed();
        }

        /// <summary>
        /// Stops all tasks of this workspace
        /// </summary>
        public override void OnClosing()
        {
            // IsClosing is set first, before the view is detached.
            IsClosing = true;

            LayoutableView view;
            lock (Lock)
            {
                // The view is taken and the field cleared under the lock, so only one caller gets
                // a non-null view and unregisters it.
                view = LightDeskWorkspaceView;
                LightDeskWorkspaceView = null;

                if (IsLayoutTableViewInRegistration)
                {
                    IsLayoutTableViewInRegistration = false;
                }
            }

            if (view != null)
            {
                // Commands and layout registration are removed outside the lock, using the local
                // copy.
                UnregisterCommonCommands(view);
                LayoutManager.TryUnregisterView(view);
            }

            // The instance dependency is told about closing only after the view is gone. The base
            // class runs last.
            InstanceExternalDependency?.OnClosing();

            base.OnClosing();
        }

        /// <summary>
        ///  removes MediaFrame objects from the workspace; if a frame was maximized and it's being removed
        ///  the code first demaximizes the frame
        /// </summary>
        /// <param name="framesToRemove">list of frames to be removed; set framesToRemove to null to indicate all frames</param> 
        public override void Remove(IEnumerable<IMediaFrameModel> framesToRemove)
        {
            ExecuteWithProcessLock(data =>
            {
                // get actual frames to be removed
                if (framesToRemove == null)
                {
                    // A null argument returns without removing anything.
                    return null;
                }
                var removeFrames = framesToRemove as IList<IMediaFrameModel> ?? framesToRemove.ToList();

                if (!removeFrames.Any())
                {
                    // An empty list returns before PreRemove, so the dependency is not notified of
                    // empty removals.
                    return null;
                }

                // get notified about removal
                var instance = InstanceExternalDependency;
                // The instance is notified before any frame is removed and again after all are
                // removed. Both calls get the same list.
                instance?.PreRemove(removeFrames);

                // 'clean up' current frame
                var currentFrame = CurrentMediaFrame;
                if (removeFrames.Contains(currentFrame))
                {
                    // A new element is selected before the removal while the current frame is
                    // still present, so the selection never points to a removed frame.
                    SelectElementOnRemove(removeFrames, currentFrame);
                }

                PerformRemove(removeFrames, null, true);

                instance?.PostRemove(removeFrames);

                return null;
            }, null);
        }
    }
}
