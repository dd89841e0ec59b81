/*
 * Turns a viewset scan into light desk tree nodes and keeps the selection consistent when a
 * viewset changes. TryExpandViewset loads the viewset metadata for a scan guid and sorts every
 * view box into either visible media or a placeholder, keyed by order position and paired with
 * layout constraints. UpdateAndCreateTreeNodesOnAdd reads an expanded viewset already stored in a
 * container node and adds child nodes in order-position order, while
 * UpdateViewsetContainerRelatedData re-expands existing containers, runs the swap and
 * continue/retake updates and re-sorts their children. The selection helpers read or restore the
 * current frame or placeholder via those order positions, and PerformAdd and
 * ExecuteWithProcessLock guard add operations with capacity checks and a timed lock.
 */
namespace Evvovik.Business.MediaDisplay
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.MediaBase.Memory;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Data.Dto.Viewsets;
    using Rect = System.Windows.Rect;
    using VelnoLin.Infrastructure.Core.Extensions;
    using VelnoLin.Tools.Extensions.Logging;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Types;

    using Evvovik.Business.MediaDisplay.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;

    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;

    /// <summary>
    /// The definition of the <see cref="LightDeskWorkspaceModel"/> class
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Methods

        /// <summary>
        /// Finds the container whose model guid matches the payload's viewset guid; if there is
        /// none, the selection is left untouched. Otherwise both selections are cleared and then
        /// set again: outside the viewset the workspace-wide fallback applies, inside it the leaf
        /// at the payload's order position wins, and if no leaf has that position the first leaf is
        /// used.
        /// </summary>
        private void SetSelectedElementForViewsetUpdate(IEnumerable<TreeNode<LightDeskMediaData>> viewsetContainers, ViewsetChangedPayload payload)
        {
            var viewsetGuid = payload.ViewsetScanGuid;
            // FirstOrDefault means that when several containers share the guid, only the first is
            // updated.
            var updatedContainer = viewsetContainers.FirstOrDefault(treeNode => treeNode.Data.Model.Guid == viewsetGuid);

            if (updatedContainer == null)
            {
                return;
            }

            var selectedOrderPosition = payload.SelectedOrderPosition;
            // The leaves are the container's frame and placeholder nodes that are checked against
            // the former selection.
            var newViewItems = updatedContainer.GetLeaves();

            // first save the former selection to be able to properly revert to it in case the application of the change to the view to the light desk fails
            var previousSelectedMediaFrame = this.CurrentMediaFrame;
            var previousSelectedPlaceholder = CurrentPlaceholder;

            // reset selection in order to properly reapply it
            CurrentPlaceholder = null;
            this.CurrentMediaFrame = null;

            // double check if current frame/placeholder is already part of the viewset, because in any other case the selection should not be forced to change
            if (newViewItems.FirstOrDefault(treeNode => treeNode.Data?.Placeholder != null && previousSelectedPlaceholder == treeNode.Data.Placeholder) == null && 
                newViewItems.FirstOrDefault(treeNode => treeNode.Data?.Frame != null && previousSelectedMediaFrame == treeNode.Data.Frame) == null)
            {
                // treat it as simple viewset selection, because the selected element is not part of the viewset anymore

                if (previousSelectedMediaFrame == null && previousSelectedPlaceholder == null)
                {
                    // Nothing was selected before, so the workspace's first frame is chosen; the
                    // first placeholder is chosen only when the workspace has no frames at all.
                    // Note this draws from the whole workspace, not from the viewset's leaves.
                    var firstFrame = this.MediaFrames.FirstOrDefault();
                    if (firstFrame == null)
                    {
                        CurrentPlaceholder = Placeholders.FirstOrDefault();
                    }
                    else
                    {
                        this.CurrentMediaFrame = firstFrame;
                    }
                    
                    return;
                }
            
                // A former frame that still belongs to the workspace, just not to this viewset, is
                // reselected together with the former placeholder, so the viewset update does not
                // move the user's selection.
                if (this.MediaFrames.Contains(previousSelectedMediaFrame))
                {
                    CurrentPlaceholder = previousSelectedPlaceholder;
                    this.CurrentMediaFrame = previousSelectedMediaFrame;
                    return;
                }

                // The former frame has left the workspace as well, so the same
                // first-frame-then-first-placeholder fallback as above is applied.
                var newCurrentFrame = this.MediaFrames.FirstOrDefault();
                if (newCurrentFrame == null)
                {
                    CurrentPlaceholder = Placeholders.FirstOrDefault();
                }
                else
                {
                    this.CurrentMediaFrame = newCurrentFrame;
                }
                
                return;
            }

            // try to reapply exact previous selection

            var newItemForSelectedPlaceholder = newViewItems.FirstOrDefault(leaf => (int)leaf.Data.AdditionalData[KeyAdditionalDataOrderPosition] == selectedOrderPosition);
            // The search above expects every leaf to carry an int under the order position key,
            // since it is read by indexer and cast. Example: with SelectedOrderPosition 3 and the
            // leaf at position 3 being a placeholder, CurrentPlaceholder becomes that placeholder
            // and CurrentMediaFrame stays null.
            if (newItemForSelectedPlaceholder != null)
            {
                // simple case: selection with same order position still exists in new viewset

                if (newItemForSelectedPlaceholder.Data.RepresentsPlaceholder())
                {
                    CurrentPlaceholder = newItemForSelectedPlaceholder.Data.Placeholder;
                }
                else
                {
                    this.CurrentMediaFrame = newItemForSelectedPlaceholder.Data.Frame;
                }
            }
            else
            {
                // default: current selection is expected to be filled from first non-empty (image) box in viewset; placeholders are only part of current selection, if there is currently no image selected
                var currentSelectedItem = newViewItems.FirstOrDefault();

                // An empty viewset leaves both CurrentPlaceholder and CurrentMediaFrame null.
                if (currentSelectedItem == null)
                {
                    return;
                }

                // The code takes the first leaf in child order, which may be a placeholder;
                // children are kept in ascending order position elsewhere in this class.
                if (currentSelectedItem.Data.RepresentsPlaceholder())
                {
                    CurrentPlaceholder = currentSelectedItem.Data.Placeholder;
                }
                else
                {
                    this.CurrentMediaFrame = currentSelectedItem.Data.Frame;
                }
            }
        }

        /// <summary>
        /// Returns null for an empty guid, a scan unknown to the MediaManager, or unusable
        /// metadata; only the last case is logged and shown to the user. Otherwise each view box
        /// contributes its ROI and ends up either as visible media with a constraint keyed by image
        /// guid or as a placeholder with a constraint keyed by the placeholder's guid.
        /// </summary>
        private ExpandedViewset TryExpandViewset(Guid viewsetGuid)
        {
            var viewsetContainedMedia = new List<IMediaSummaryContainer>();
            var rois = new List<Rect>();

            // All four dictionaries are keyed by the view box order position, so two boxes with
            // the same position make Add throw an ArgumentException.
            var viewsetContainedMediaAssociations = new Dictionary<int, IMediaSummaryContainer>();
            var visibleMediaConstraints = new Dictionary<int, LayoutConstraint>();
            var hiddenMediaAssociations = new Dictionary<int, IPlaceholderModel>();
            var hiddenMediaConstraints = new Dictionary<int, LayoutConstraint>();

            if (Guid.Empty == viewsetGuid)
            {
                return null;
            }

            var scanModel = this.MediaManager.GetMediaModel<IScanModel>(viewsetGuid);
            if (scanModel == null)
            {
                return null;
            }

            var viewsetDto = ViewsetRepository.LoadMetadata(scanModel);
            // The viewset is rejected if it has no view boxes, no total size, a NaN width or
            // height, or a blank associated media descriptor name.
            if (viewsetDto?.ViewBoxes == null
                || !viewsetDto.ViewBoxes.Any()
                || viewsetDto.TotalSize == null
                || double.IsNaN(viewsetDto.TotalSize.Height)
                || double.IsNaN(viewsetDto.TotalSize.Width)
                || string.IsNullOrWhiteSpace(viewsetDto.AssociatedMediaDescriptorName))
            {
                this.Logger.Warn($"Cannot open FMX series with scan model Guid '{scanModel.Guid}' in light desk, because the FMX series is empty and invalid.");

                // Besides the warning log, a confirm message formatted with the scan guid under
                // the invariant culture is published through the event aggregator.
                this.EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(string.Format(CultureInfo.InvariantCulture, Evvovik.MediaDisplay.Resources.Properties.Resources.WarnOpenViewset, scanModel.Guid), null));
                return null;
            }

            // These summaries are the pool in which each view box's associated image guid is
            // looked up below.
            viewsetContainedMedia.AddRange(ViewsetRepository.GetContainedMediaSummaries(viewsetDto));

            foreach (var viewBox in viewsetDto.ViewBoxes)
            {
                var viewBoxRect = viewBox.Frame.ToWpfRect();
                rois.Add(viewBoxRect);

                // An empty associated image guid marks a box without an image; it becomes a
                // placeholder built from the viewset guid and the box's order position.
                if (Guid.Empty == viewBox.AssociatedImageGuid)
                {
                    // viewbox without associated image
                    var hiddenMedium = new PlaceholderModel(viewsetGuid, viewBox.OrderPosition);

                    hiddenMediaAssociations.Add(hiddenMedium.OrderPosition, hiddenMedium);
                    hiddenMediaConstraints.Add(hiddenMedium.OrderPosition, new LayoutConstraint(hiddenMedium.Guid, viewBoxRect));

                    continue;
                }

                // viewbox with associated image
                var associatedMedia = viewsetContainedMedia.SingleOrDefault(summary => summary.Info.Guid == viewBox.AssociatedImageGuid);
                // SingleOrDefault throws if two summaries share the image guid; a box whose image
                // is not among the summaries is treated exactly like an empty box and becomes a
                // placeholder.
                if (associatedMedia == null)
                {
                    // associated (dicom) image was not found in viewbuffer -> add placeholder and hidden constraint instead
                    var hiddenMedium = new PlaceholderModel(viewsetGuid, viewBox.OrderPosition);

                    hiddenMediaAssociations.Add(hiddenMedium.OrderPosition, hiddenMedium);
                    hiddenMediaConstraints.Add(hiddenMedium.OrderPosition, new LayoutConstraint(hiddenMedium.Guid, viewBoxRect));

                    continue;
                }

                // 'standard' viewbox (including an associated image)
                visibleMediaConstraints.Add(viewBox.OrderPosition, new LayoutConstraint(viewBox.AssociatedImageGuid, viewBoxRect));
                // Only boxes with a found image reach here, so visible media and placeholders
                // never share an order position within one viewset.
                viewsetContainedMediaAssociations.Add(viewBox.OrderPosition, associatedMedia);
            }

            // Every box's ROI, placeholder boxes included, is handed to FitToRoi, and the expanded
            // viewset's Roi later becomes the container node's own constraint.
            return new ExpandedViewset(viewsetGuid, viewsetDto, scanModel, Evvovik.Sidexis.Business.Common.Contracts.Viewsets.ViewsetDefinitions.FitToRoi(rois), viewsetContainedMediaAssociations, visibleMediaConstraints, hiddenMediaAssociations, hiddenMediaConstraints);
        }
        
        /// <summary>
        /// Returns the order position of the current frame if one is selected, otherwise that of
        /// the current placeholder, both searched among the RepresentationTree leaves. Zero is
        /// returned when nothing is selected, the element is not in the tree, or the frame's node
        /// lacks the order position entry.
        /// </summary>
        private int TryGetOrderPositionOfCurrentElement()
        {
            var mediaFrame = this.CurrentMediaFrame;
            var placehoder = CurrentPlaceholder;
            var viewItems = RepresentationTree.GetLeaves();

            if (mediaFrame != null)
            {
                var frame = viewItems.FirstOrDefault(treeNode => treeNode.Data?.Frame != null && mediaFrame == treeNode.Data.Frame);
                if (frame == null)
                {
                    return 0;
                }

                // TryGetValue keeps a node without the order position entry from throwing; it
                // simply yields 0.
                return frame.Data.AdditionalData.TryGetValue(KeyAdditionalDataOrderPosition, out var position) ? (int)position : 0;
            }

            if (placehoder != null)
            {
                var placeHolderTreeNode = viewItems.FirstOrDefault(treeNode => treeNode.Data?.Placeholder != null && placehoder == treeNode.Data.Placeholder);

                if (placeHolderTreeNode != null)
                {
                    // For placeholders the position comes from the placeholder model itself rather
                    // than from the node's additional data.
                    return placeHolderTreeNode.Data.Placeholder.OrderPosition;
                }
            }

            return 0;
        }

        /// <summary>
        /// Each viewset container key must already hold an ExpandedViewset under its additional
        /// data key, or the cast throws. The container gets the scan model and a ROI constraint,
        /// then frame and placeholder children; standard nodes only get their model. The returned
        /// list gathers the scan, media and standard models with nulls removed.
        /// </summary>
        private IList<IMediaBaseModel> UpdateAndCreateTreeNodesOnAdd(IEnumerable<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> viewsetContainers, IEnumerable<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> standardTreeNodes)
        {
            // add necessary tree nodes for viewsets and refill selected media buffer with new media

            var allMediaModelsOfSelectedMedia = new List<IMediaBaseModel>();

            // viewset nodes changed and need to be recreated
            foreach (var viewsetContainer in viewsetContainers)
            {
                var expandedViewset = (ExpandedViewset)viewsetContainer.Key.Data.AdditionalData[KeyAdditionalDataExpandedViewset];

                // MediaManager has already been synchronized, therefore the current viewset guid should already be known to MediaManager (provides IDisposable instance), but in case it gets lost in the meantime, register it here as well
                viewsetContainer.Key.Data.Model = expandedViewset.ScanModel;

                // The container is laid out as one item identified by the scan model guid and
                // sized by the expanded viewset's Roi.
                viewsetContainer.Key.Data.Constraint = new LayoutConstraint(viewsetContainer.Key.Data.Model.Guid, expandedViewset.Roi);

                allMediaModelsOfSelectedMedia.Add(expandedViewset.ScanModel);
                
                // A SortedDictionary makes frames and placeholders interleave by order position:
                // media at 1 and 3 plus a placeholder at 2 are added as 1, 2, 3.
                var newTreeNodes = new SortedDictionary<int, TreeNode<LightDeskMediaData>>();

                foreach (var media in expandedViewset.Media)
                {
                    var viewsetTreeNode = new TreeNode<LightDeskMediaData>
                    {
                        Data = new LightDeskMediaData
                        {
                            Model = this.MediaManager.GetMediaModel<IMediaBaseModel>(media.Value.Info.Guid),
                            Constraint = expandedViewset.MediaConstraints.Select(constraint => constraint.Value).SingleOrDefault(contraint => contraint?.ItemGuid == media.Value.Info.Guid)
                        }
                    };

                    // The order position stored here is what the selection helpers and the re-sort
                    // in UpdateViewsetContainerRelatedData read back.
                    viewsetTreeNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = media.Key;

                    newTreeNodes.Add(media.Key, viewsetTreeNode);

                    // A media model the MediaManager cannot resolve is added as null here and
                    // dropped by the final filter.
                    allMediaModelsOfSelectedMedia.Add(viewsetTreeNode.Data.Model);
                }

                foreach (var placeHolder in expandedViewset.Placeholders)
                {
                    var placeholderTreeNode = new TreeNode<LightDeskMediaData>
                    {
                        Data = new LightDeskMediaData
                        {
                            Placeholder = placeHolder.Value,
                            Constraint = expandedViewset.PlaceholderConstraints.Select(constraint => constraint.Value).SingleOrDefault(constraint => constraint?.ItemGuid == placeHolder.Value.Guid)
                        }
                    };

                    placeholderTreeNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = placeHolder.Key;

                    newTreeNodes.Add(placeHolder.Key, placeholderTreeNode);
                }

                foreach (var kvpTreeNode in newTreeNodes)
                {
                    viewsetContainer.Key.Add(kvpTreeNode.Value);
                }
            }

            // standard frames (not part of a viewset)
            foreach (var standardTreeNode in standardTreeNodes)
            {
                // Standard frames are not part of any viewset, so they only need their model
                // resolved from the summary's guid.
                standardTreeNode.Key.Data.Model = this.MediaManager.GetMediaModel<IMediaBaseModel>(standardTreeNode.Value.Info.Guid);
                allMediaModelsOfSelectedMedia.Add(standardTreeNode.Key.Data.Model);
            }

            return allMediaModelsOfSelectedMedia.Where(mediaBaseModel => mediaBaseModel != null).ToList();
        }

        /// <summary>
        /// Each container is re-expanded from its own model guid; an invalid viewset throws and
        /// stops the loop, leaving containers processed earlier already updated. After the updates
        /// the viewset is stored and the children are rebuilt in order-position order.
        /// </summary>
        private void UpdateViewsetContainerRelatedData(IEnumerable<TreeNode<LightDeskMediaData>> viewsetContainers)
        {
            foreach (var viewsetContainer in viewsetContainers)
            {
                var expandedViewset = this.TryExpandViewset(viewsetContainer.Data.Model.Guid);

                if (expandedViewset == null)
                {
                    throw new FenterixInvalidDataException("The viewset data to be updated is invalid.");
                }

                // The swap update runs first because its result is an argument to the
                // continue-or-retake update.
                this.PerformContinueOrRetakeUpdate(viewsetContainer, expandedViewset, this.PerformSwapUpdate(viewsetContainer, expandedViewset));

                viewsetContainer.Data.AdditionalData[KeyAdditionalDataViewset] = expandedViewset.Viewset;

                // re-add children in sorted order according to viewset
                var sortedTreeNodes = viewsetContainer.Children.OrderBy(child => child?.Data.AdditionalData != null && child.Data.AdditionalData.ContainsKey(KeyAdditionalDataOrderPosition) && child.Data.AdditionalData[KeyAdditionalDataOrderPosition] is int value ? value : 0).ToList();
                // ToList above materializes the sorted order before Clear empties Children.
                // Children without an int order position sort as 0, and OrderBy keeps equal keys
                // in their existing order.
                viewsetContainer.Clear();

                foreach (var treeNode in sortedTreeNodes)
                {
                    viewsetContainer.Add(treeNode);
                }
            }
        }

        /// <summary>
        /// Executes the provided function while locking the current instance with the <see cref="ProcessLock"/> to prevent deadlocks
        /// between the <see cref="LightDeskWorkspaceModel"/> and the <see cref="ILayoutManager"/>.
        /// </summary>
        /// <param name="functionToLock">The function to lock.</param>
        /// <param name="data">The data to provide to the function.</param>
        protected object ExecuteWithProcessLock(Func<object, object> functionToLock, object data = null)
        {
            // When the current thread already holds the lock, the function runs directly, so
            // nested calls neither wait nor release the lock early.
            if (Monitor.IsEntered(this.ProcessLock))
            {
                return functionToLock(data);
            }

            // Waits at most DefaultProcessLockAcquisitionTimeoutInMilliseconds and then throws
            // instead of blocking forever.
            if (!Monitor.TryEnter(this.ProcessLock, DefaultProcessLockAcquisitionTimeoutInMilliseconds))
            {
                throw new FenterixNotAllowedException($"The lock '{nameof(ProcessLock)}' of this light desk instance is currently held by "
                                               + $"another thread and a wait timeout of {DefaultProcessLockAcquisitionTimeoutInMilliseconds} ms occurred. "
                                               + "Hence, it is likely that there is a deadlock!");
            }

            try
            {
                return functionToLock(data);
            }
            finally
            {
                // The lock is released even when the function throws; the exception itself
                // propagates to the caller.
                Monitor.Exit(this.ProcessLock);
            }
        }

        /// <summary>
        /// Performs the core add operation.
        /// </summary>
        /// <param name="addFramesContext">The context that defines which frames are to be added.</param>
        /// <returns>A collection of <see cref="IMediaFrameModel"/> instances that define the final access point to the cloned media frames.</returns>
        protected IEnumerable<IMediaFrameModel> PerformAdd(AddFramesContext addFramesContext)
        {
            // disable auto layout calculation/layout application if necessary to prevent user relevant delays to add operation (which is a trigger of the automatic layouting)
            if (addFramesContext.TryDisableAutoLayout)
            {
                this.AutoRequestLayout = false;
            }

            // This value is read after the optional disable step above and is later handed to
            // AddCopiedFrames.
            var originalAutoLayout = this.AutoRequestLayout;

            // Materialized once because the list is used for the error message, the media roots
            // and the copy.
            var frames = addFramesContext.Frames.ToList();

            if (!CanAdd(addFramesContext))
            {
                throw new FenterixInvalidDataException($"The provided data cannot be added to the workspace ({this.LogicalTypeName}): {string.Join(", ", frames)}");
            }

            // Distinct media roots make the memory check count each root once: three frames from
            // two roots yield two models.
            var mediaModels = frames.Select(frame => frame.MediaRoot).Distinct().ToList();
            if (!IsEnoughMemoryAvailableToOpenMedia(mediaModels))
            {
                throw new FenterixInsufficientMemoryException($"Not enough memory available to add media to the workspace ({this.LogicalTypeName}): {string.Join(", ", mediaModels)}");
            }

            // create a list of clones of the passed media frames
            var mediaFrames = CopyFrames(frames);

            // The clones, not the caller's frames, are added, together with the auto layout value
            // captured above.
            return AddCopiedFrames(mediaFrames, originalAutoLayout);
        }

        #endregion Methods
    }
}
