/*
 * Adds media to the workspace, reacts to viewset changes, maximizes frames and drives the layout
 * state machine. Adding filters the incoming summaries, builds representation-tree nodes, checks
 * memory, locks the models and creates frames, calling the optional external dependency before and
 * after. A viewset change starts a named thread that runs the update under ExecuteWithProcessLock
 * and the user-input lock, unmaximizing the maximized frame first and restoring it afterwards.
 * Layout requests move ProtectedLayoutState between Completed, Requested, InProgress and
 * InProgressAndRequestedAgain, and ApplyLayout starts from Requested only when the visible size
 * exceeds the buffers. Frame lookups walk RepresentationTree, and a frame whose parent node
 * represents a viewset counts as being in viewset mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;

namespace Evvovik.Business.MediaDisplay
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Methods.

        #region Public.

        #region Image pool.

        protected IEnumerable<IMediaFrameModel> PerformAdd(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor, bool enforceLayout)
        {
            // Drops null containers, containers without Info and containers whose Guid is empty;
            // the remaining list must pass CanAdd as a whole.
            var usableMediaSummaryContainers = media.Where(mediaSummaryContainer => (null != mediaSummaryContainer?.Info && Guid.Empty != mediaSummaryContainer.Info.Guid)).ToList();

            // The exception is raised before any tree node is created or any model is locked.
            if (false == CanAdd(usableMediaSummaryContainers))
            {
                throw new FenterixInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", usableMediaSummaryContainers)}");
            }
            
            // Viewset pairs are split off because their media come from the ExpandedViewset stored
            // in the node's additional data rather than from the pair's value.
            var representationTreePairs = CreateInitialTreeNodesOnAdd(usableMediaSummaryContainers);

            var viewsetSummaryContainers = representationTreePairs
                .Where(treeNode => treeNode.Value is IViewsetContainer).ToList();
            // The memory check covers the plain media plus every medium of each expanded viewset,
            // so one viewset holding three media added with two single images is checked as five
            // summaries.
            var mediaSummaryContainers = representationTreePairs
                .Where(treeNode => false == (treeNode.Value is IViewsetContainer))
                .Select(treeNode => treeNode.Value)
                .Where(summary => null != summary)
                .Concat(viewsetSummaryContainers.SelectMany(treeNode => ((ExpandedViewset) treeNode.Key.Data.AdditionalData[KeyAdditionalDataExpandedViewset]).Media.Values)).ToList();
            if (false == IsEnoughMemoryAvailableToOpenMedia(mediaSummaryContainers))
            {
                throw new FenterixInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", mediaSummaryContainers)}");
            }

            // Scan models are kept out of mediaModels, which go to PreAdd and the acquisition
            // check, but all base models, scans included, are locked below.
            var mediaBaseModels = UpdateAndCreateTreeNodesOnAdd(viewsetSummaryContainers, representationTreePairs.Where(treeNode => false == (treeNode.Value is IViewsetContainer)));
            var mediaModels = mediaBaseModels
                .Where(mediaBaseModel => false == (mediaBaseModel is IScanModel)).ToList();
            // Read once into a local so PreAdd and PostAdd reach the same instance even if the
            // property changes in between.
            var instanceExternalDependency = InstanceExternalDependency;
            instanceExternalDependency?.PreAdd(mediaModels);

            // A lock failure throws after PreAdd has already run and before any frame is created.
            if (false == TryLockMedia(mediaBaseModels, false))
            {
                throw new FenterixLockMediaException($"Could not lock media models {string.Join(", ", mediaBaseModels)}");
            }

            // Frames are created for every tree node key, viewset nodes included, at the caller's
            // anchor; the acquisition check runs only after the frames exist.
            var frames = PerformAddFrames(representationTreePairs.Keys, null, anchor, centeredAnchor, setProperties: true, enforceLayout: enforceLayout);
            MediaCheck.CheckAcquisitionWasInterrupted(mediaModels);

            instanceExternalDependency?.PostAdd(frames);
            return frames;
        }

        #endregion // Image pool.

        #region Viewset handling.

        /// <summary>
        /// True when the current frame has a media root and that root is the same model reference
        /// as the one in the focus info.
        /// </summary>
        protected bool PerformCanSetViewFocus(ViewFocusState info)
        {
            var currentFrame = CurrentMediaFrame;
            if (null == currentFrame?.MediaRoot || null == info?.MediaBaseModel)
            {
                return false;
            }
            
            return currentFrame.MediaRoot == info.MediaBaseModel;
        }

        /// <summary>
        /// Returns false without taking the input lock when no viewset container matches the
        /// payload.
        /// </summary>
        protected bool PerformHandleViewsetChanged(ViewsetChangedPayload payload)
        {
            var correspondingViewsetContainers = GetViewsetContainers(payload);
            if (false == correspondingViewsetContainers.Any())
            {
                return false;
            }

            using (UserInputController.LockWithProgress())
            {
                var formerMaximizedFrame = MaximizedFrame;
                // Unmaximizing first lets the update and layout work on the full frame set.
                PerformMaximizeFrame(null);

                UpdateViewsetContainerRelatedData(correspondingViewsetContainers);
                UpdateMedia();

                SetSelectedElementForViewsetUpdate(correspondingViewsetContainers, payload);

                var enforceLayout = payload.EnforceLayout;
                PerformRequestLayout(enforceLayout);

                // UpdateMedia may have removed the former maximized frame, so it is maximized
                // again only if it is still in MediaFrames.
                if (null != formerMaximizedFrame && MediaFrames.Contains(formerMaximizedFrame))
                {
                    PerformMaximizeFrame(formerMaximizedFrame);
                }

                // An enforced layout switches automatic layout on if it was off; it is not
                // switched off here.
                if (false == ProtectedAutoRequestLayout && enforceLayout)
                {
                    ProtectedAutoRequestLayout = true;
                    Logger?.DebugFormat($"Setting {nameof(AutoRequestLayout)} to {true}.");
                    RaisePropertyChanged(() => AutoRequestLayout);
                }

                RaisePropertyChanged(() => MediaFrames);
            }

            return true;
        }

        /// <summary>
        /// Thread entry point: a state that is not a ViewsetChangedPayload becomes null and only
        /// logs a warning. Exceptions are caught and logged because an unhandled exception on this
        /// thread would end the process; ResetAbort stops the ThreadAbortException from being
        /// rethrown at the end of its catch block.
        /// </summary>
        protected void PerformHandleViewsetChanged(object state)
        {
            var payload = state as ViewsetChangedPayload;
            try
            {
                ExecuteWithProcessLock(data =>
                {
                    if (null != payload && Guid.Empty != payload.ViewsetScanGuid)
                    {
                        if (PerformHandleViewsetChanged(payload))
                        {
                            Logger?.Info($"Updating the viewset data for viewset with Guid {payload.ViewsetScanGuid} has been finished successfully.");
                        }
                    }
                    else
                    {
                        Logger?.Warn("Updating the viewset data has not been executed, as the given payload is null or the contained Guid is invalid.");
                    }

                    // The delegate's result is not used by this caller.
                    return null;
                }, null);
            }
            catch (ThreadAbortException exception)
            {
                Thread.ResetAbort();
                Logger?.Error("Updating the viewset data failed due to a thread abort exception. Thread abortion has been reset.", exception);
            }
            catch (Exception exception)
            {
                Logger?.Error("Updating the viewset data failed due to an exception.", exception);
            }
        }

        #endregion // Viewset handling.

        #region Media frame.

        /// <summary>
        /// Viewset mode means the frame's node has a parent node whose data represents a viewset.
        /// </summary>
        protected bool PerformIsFrameInViewsetMode(IMediaFrameModel frame)
        {
            var treeNode = TryGetTreeNodeByFrame(frame);
            return treeNode?.Parent?.Data != null && treeNode.Parent.Data.RepresentsViewset();
        }

        /// <summary>
        /// A retake is allowed when the viewset's scan was created at or after the template's last
        /// usage; a scan created before that usage yields false, and equal timestamps yield true.
        /// </summary>
        protected bool PerformCanFramePerformViewsetRetake(IMediaFrameModel frame)
        {
            var treeNode = TryGetTreeNodeByFrame(frame);
            if (null == treeNode?.Parent?.Data || (false == treeNode.Parent.Data.RepresentsViewset()))
            {
                return false;
            }

            var scanModel = treeNode.Parent.Data.Model as IScanModel;

            var viewsetDto = ViewsetRepository.LoadMetadata(scanModel);
            var viewsetTemplateDto = ViewsetQueryService.TryGetViewsetTemplateWithLogicalName(viewsetDto.AssociatedMediaDescriptorName);
            if (null == viewsetTemplateDto)
            {
                return false;
            }

            return scanModel.CreationTimeStamp >= viewsetTemplateDto.LastUsageTimeStamp;
        }

        /// <summary>
        /// Collects the model of every viewset node, then compares by Guid, so another instance of
        /// the same scan still counts as opened.
        /// </summary>
        protected bool PerformIsViewsetOpened(IScanModel scanModel)
        {
            if (null == scanModel)
            {
                return false;
            }

            var fittingModels = new List<IMediaBaseModel>();
            RepresentationTree.Traverse<List<IMediaBaseModel>, List<IMediaBaseModel>>((treeNode, _, __) =>
            {
                if (treeNode.Data.RepresentsViewset())
                {
                    fittingModels.Add(treeNode.Data.Model);
                }
            }, fittingModels, fittingModels);

            return fittingModels.Any(model => model.Guid == scanModel.Guid);
        }

        #endregion // Media frame.

        #region Media base.

        /// <summary>
        /// The frame is unmaximized during the change and automatic layout is suspended, then the
        /// former layout flag is restored; the new frame is maximized only if the old one was and
        /// DoChangeMediaFrame returned a frame.
        /// </summary>
        protected override void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType mediaFrameChangeType)
        {
            var isFrameToChangeBeingMaximized = frameToChange == ProtectedMaximizedFrame;
            using (UserInputController.LockWithProgress())
            {
                if (isFrameToChangeBeingMaximized)
                {
                    PerformMaximizeFrame(null);
                }

                var formerAutoRequestLayout = ProtectedAutoRequestLayout;
                ProtectedAutoRequestLayout = false;

                var newFrame = DoChangeMediaFrame(frameToChange, mediaFrameChangeType);
                if (null != newFrame)
                {
                    UpdateMedia();

                    if (isFrameToChangeBeingMaximized)
                    {
                        PerformMaximizeFrame(newFrame);
                    }
                }

                ProtectedAutoRequestLayout = formerAutoRequestLayout;
            }
        }

        #endregion // Media base.

        #region Maximization.

        /// <summary>
        /// Handles three transitions: unmaximize, maximize, and switch to another frame. Maximizing
        /// a frame outside MediaFrames throws; switching resets without update before maximizing
        /// the new frame. Passing the already maximized frame returns early, and passing null with
        /// nothing maximized changes nothing but the interaction.
        /// </summary>
        protected void PerformMaximizeFrame(IMediaFrameModel frame)
        {
            if (null != ProtectedMaximizedFrame && null == frame)
            {
                ResetMaximizeFrame(performUpdate:true);
            }
            else if (null == ProtectedMaximizedFrame && null != frame)
            {
                if (false == MediaFrames.Contains(frame))
                {
                    throw new FenterixInvalidArgumentException("The frame must belong to the Workspaces frame collection");
                }
                DoMaximizeFrame(frame);                
            }
            else if (null != ProtectedMaximizedFrame && null != frame)
            {
                if (ProtectedMaximizedFrame == frame)
                {
                    return;
                }
                ResetMaximizeFrame(performUpdate:false);
                DoMaximizeFrame(frame);                
            }

            // Every call that gets this far resets the interaction to NoSpecificInteraction.
            var context = new NoSpecificInteraction();
            InteractionContextChanged(context, this.Interaction);
        }

        #endregion // Maximization.

        #region Layout.

        /// <summary>
        /// While a frame is maximized, non-enforced requests are ignored entirely.
        /// </summary>
        protected void PerformRequestLayout(bool enforceLayout)
        {
            if(false == enforceLayout && null != ProtectedMaximizedFrame)
            {
                return;
            }

            if (enforceLayout || ProtectedAutoRequestLayout)
            {
                // InProgress becomes InProgressAndRequestedAgain so a running layout is followed
                // by another, Completed becomes Requested, and any other state is kept.
                UpdateLayoutState(state => (state == LayoutState.InProgress) ? LayoutState.InProgressAndRequestedAgain : (state == LayoutState.Completed) ? LayoutState.Requested : state);
            }

            // Called even when the state was not changed, so an earlier pending Requested state
            // can still be fulfilled.
            TryToFulfillPendingLayoutRequest();
        }

        #endregion // Layout.

        #region Helper.

        /// <summary>
        /// Returns the parent's model of a frame in viewset mode, null for frames outside a viewset
        /// or for a null frame.
        /// </summary>
        protected IScanModel PerformTryGetViewsetScanModel(IMediaFrameModel frame)
        {
            var treeNode = TryGetTreeNodeByFrame(frame);
            if (null == treeNode?.Parent?.Data || false == treeNode.Parent.Data.RepresentsViewset())
            {
                return null;
            }

            return (IScanModel) treeNode.Parent.Data.Model;
        }

        protected TreeNode<LightDeskMediaData> TryGetTreeNodeByFrame(IMediaFrameModel frame)
        {
            if (null == frame)
            {
                return null;
            }

            // Traverse visits every node, so the list doubles as a stop flag: after the first
            // match later nodes are skipped, and SingleOrDefault never sees more than one entry.
            var tns = new List<TreeNode<LightDeskMediaData>>();
            RepresentationTree.Traverse((treeNode, _, __) =>
            {
                if (tns.Any())
                {
                    return;
                }

                if (treeNode.Data.Frame == frame)
                {
                    tns.Add(treeNode);
                }
            }, tns, tns);

            return tns.SingleOrDefault();
        }

        #endregion // Helper.

        #endregion // Public.

        #region Private.

        /// <summary>
        /// The transition receives the current state; when it returns the same state the method
        /// ends without logging, events or follow-up calls.
        /// </summary>
        protected void UpdateLayoutState(Func<LayoutState, LayoutState> transition)
        {
            var oldLayoutState = ProtectedLayoutState;
            var newLayoutState = transition(ProtectedLayoutState);
            ProtectedLayoutState = newLayoutState;

            if (newLayoutState == oldLayoutState)
            {
                return;
            }

            Logger.DebugFormat($"Changing layout state from {oldLayoutState} to {newLayoutState}");

            // IsLayoutOngoing is true for both running states, e.g. after InProgress turns into
            // InProgressAndRequestedAgain.
            IsLayoutOngoing = newLayoutState == LayoutState.InProgress || newLayoutState == LayoutState.InProgressAndRequestedAgain;

            // The change notification is raised on a task, so listeners cannot assume they run on
            // the calling thread or before this method returns.
            Task.Factory.StartNew(() => RaisePropertyChanged(() => ProtectedLayoutState));

            // Entering Requested tries to start the layout at once; the nested transition to
            // InProgress does not recurse further because InProgress is not Requested.
            if (newLayoutState == LayoutState.Requested)
            {
                TryToFulfillPendingLayoutRequest();
            }

            if (LayoutState.Completed != newLayoutState)
            {
                return;
            }

            // Only a transition into Completed notifies the external dependency.
            ProtectedInstanceExternalDependency?.PostLayoutCompleted();
        }

        #endregion // Private.

        #region Virtual.

        /// <summary>
        /// Each non-null payload gets its own new thread, so the caller does not wait for the
        /// update.
        /// </summary>
        protected virtual void HandleViewsetChanged(ViewsetChangedPayload payload)
        {
            if (null == payload)
            {
                return;
            }

            new Thread(PerformHandleViewsetChanged) {Name = DEFAULT_NAME_FOREGROUND_VIEWSET_UPDATE_THREAD}.Start(payload);
        }

        protected virtual void TryToFulfillPendingLayoutRequest()
        {
            var applyLayout = false;
            // Starts a layout only from Requested, and only when the visible size exceeds the
            // buffers in both directions.
            UpdateLayoutState(state =>
            {
                if (LayoutState.Requested != state)
                {
                    Logger.Debug("Cannot execute layout. Either there is no pending layout request or another request is currently performed.");
                    // The state stays Requested so a later call can still fulfill it.
                    return state;
                }

                if (DefaultAutoLayoutBufferXDirection >= ProtectedVisibleSize.Width || DefaultAutoLayoutBufferYDirection >= ProtectedVisibleSize.Height)
                {
                    Logger.Debug("Cannot execute layout. The visible size of the light desk workspace is too small.");
                    // For example, with an X buffer of 20 a visible width of 20 keeps the request
                    // pending.
                    return state;
                }

                Logger.Debug("Trigger layout.");
                applyLayout = true;
                return LayoutState.InProgress;
            });

            if (false == applyLayout)
            {
                return;
            }

            Logger.Debug("Perform pending layout request");

            // The layout area is the visible size minus the buffers; with buffers of 20 and 30, a
            // 500 by 400 area is laid out as 480 by 370.
            ApplyLayout(new Size(ProtectedVisibleSize.Width - DefaultAutoLayoutBufferXDirection, ProtectedVisibleSize.Height - DefaultAutoLayoutBufferYDirection));
        }

        #endregion // Virtual.

        #region AOT.

        /// <summary>
        /// While a frame is maximized, maximization follows the new current frame; a null new frame
        /// resets the maximization.
        /// </summary>
        protected override void CurrentMediaFrameChanged(IMediaFrameModel oldCurrentMediaFrameModel, IMediaFrameModel newCurrentMediaFrameModel)
        {
            base.CurrentMediaFrameChanged(oldCurrentMediaFrameModel, newCurrentMediaFrameModel);

            if (null != ProtectedMaximizedFrame)
            {
                PerformMaximizeFrame(newCurrentMediaFrameModel);
            }
        }

        #endregion // AOT.

        #endregion // Methods.
    }
}
