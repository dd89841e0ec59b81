/*
 * Updates and removes viewsets on a light desk whose items are kept as a representation tree of
 * nodes holding frames, placeholders, models and layout constraints. A continue-or-retake update
 * detaches outdated frames and matching placeholders from their leaves, adds new items through
 * PerformAdd using the leaves' previous bounds, then hands the detached items to PerformRemove and
 * swaps the old layout constraints for the new ones. PerformRemove drops tree nodes and collection
 * entries, clears placeholders left alone in a viewset, prunes empty viewsets and orphaned
 * constraints, and can request a layout. A swap update reorders leaves by a permutation, and the
 * prepare methods size and place newly added frames and placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace Evvovik.Business.MediaDisplay
{
   public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Methods


        /// <summary>
        /// Refreshes one viewset container in place: the leaves keep their order positions, while
        /// their frames and placeholders are replaced by new ones built from the expanded viewset's
        /// media. The step order matters: bounds are read before anything is cleared, items are
        /// detached from nodes before PerformAdd reuses those nodes, and removal runs without
        /// triggering layout because the new constraints are added afterwards.
        /// </summary>
        private void PerformContinueOrRetakeUpdate(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset, IEnumerable<TreeNode<LightDeskMediaData>> outdatedTreeNodes)
       {
           // get leaves of set container instance, order position mapped to container node are key here
           var leaves = viewsetContainer.GetLeaves().ToDictionary(leaf => (int)leaf.Data.AdditionalData[KeyAdditionalDataOrderPosition]);

           // Leaves are keyed by order position, so two leaves with the same position would make
           // ToDictionary throw. notEmptyLeaves is taken before the outdated nodes are cleared
           // below, so models still shown in outdated leaves count as present when summaries are
           // filtered.
           var notEmptyLeaves = leaves.Where(leaf => leaf.Value.Data.Model != null).ToDictionary(leaf => leaf.Key, leaf => leaf.Value);

           // assign current bounds of frames or placeholdes to leaves, positions are key here
            var previousBounds = leaves.ToDictionary(leaf => leaf.Key, leaf => leaf.Value.Data.RepresentsPlaceholder() ? new Rect(leaf.Value.Data.Placeholder.X, leaf.Value.Data.Placeholder.Y, leaf.Value.Data.Placeholder.Width, leaf.Value.Data.Placeholder.Height) :
                new Rect(leaf.Value.Data.Frame.X, leaf.Value.Data.Frame.Y, leaf.Value.Data.Frame.Width, leaf.Value.Data.Frame.Height));

           // get available summaries that are not associated with currently non-empty frames
           var summaries = expandedViewset.Media.Where(summary => leaves.ContainsKey(summary.Key) && notEmptyLeaves.Values.FirstOrDefault(leaf => leaf.Data.Model.Guid == summary.Value.Info.Guid) == null).ToDictionary(summary => summary.Key, summary => summary.Value);

           // reset new layout constraints as a new layout will be calculated 
           var layoutConstraints = new List<LayoutConstraint>();

           // placeholders to remove
           var placeholdersToRemove = new List<IPlaceholderModel>();

           // frames to remove
           var framesToRemove = new List<IMediaFrameModel>();

           // go through all outdated tree nodes, collect current frames
           foreach (var outdatedTreeNode in outdatedTreeNodes)
           {
               // collect frames
               framesToRemove.Add(outdatedTreeNode.Data.Frame);

               // grab constraint for removing and detach constraint from current item as it must be removed
               layoutConstraints.Add(outdatedTreeNode.Data.Constraint);
               // The constraint is both collected and cleared on the node, so the node no longer
               // references it and it can be dropped from LayoutConstraints once the new layout is
               // in place.
               outdatedTreeNode.Data.Constraint = null;

               // reset frame and model
               outdatedTreeNode.Data.Frame = null;
               // Because Frame is cleared here, PerformRemove later finds no tree node holding
               // this frame, so it removes only the frame from the collection and keeps the leaf
               // for PerformAdd to refill.
               outdatedTreeNode.Data.Model = null;
           }

           // go through all matching tree nodes representing placeholders, collect current placeholder
           foreach (var outdatedTreeNode in leaves.Where(leaf => summaries.ContainsKey(leaf.Key) && leaf.Value.Data.RepresentsPlaceholder()).Select(leaf => leaf.Value))
           {
               // collect current placeholder
               placeholdersToRemove.Add(outdatedTreeNode.Data.Placeholder);

               // grab constraint for removing and detach constraint from current item as it must be removed
               layoutConstraints.Add(outdatedTreeNode.Data.Constraint);
               // Only placeholder leaves whose order position has a summary to show are cleared;
               // placeholders at positions without new media stay untouched.
               outdatedTreeNode.Data.Constraint = null;

               // reset placeholder so it nether gets added or removed
               outdatedTreeNode.Data.Placeholder = null;
           }

           // add all leaves that match the available summaries
           var newLayoutConstraints = PerformAdd(expandedViewset, leaves.Where(leaf => summaries.ContainsKey(leaf.Key)).ToDictionary(leaf => leaf.Key, leaf => leaf.Value), LoadModels(summaries), previousBounds);

           // remove frames and placeholders
           PerformRemove(framesToRemove, placeholdersToRemove, false);

           // remove obsolete layout constraints as their items have been removed
           foreach (var obsoleteLayoutConstraint in layoutConstraints)
           {
               // The new constraints are appended only after PerformRemove has run, so its
               // orphaned-constraint pruning, which drops every constraint no tree node
               // references, cannot see and discard them.
               LayoutConstraints.Remove(obsoleteLayoutConstraint);
           }

           // add new layout constraints as these must be added because of newly added frames or placeholders
           LayoutConstraints.AddRange(newLayoutConstraints);

           // select viewset on update to prevent switch to another viewset when frame is selected
           SetSelectedElementForViewsetUpdate(new List<TreeNode<LightDeskMediaData>> {viewsetContainer}, new ViewsetChangedPayload(viewsetContainer.Data.Model.Guid, 0, false));
       }

       /// <summary>
       /// Removes the given frames and placeholders from the representation tree and from their
       /// collections, then tidies the tree. Either list may be null or empty; when both are,
       /// nothing happens, including no layout request. Passing triggerLayout as false lets a
       /// caller that adds its own constraints afterwards, as the continue-or-retake update does,
       /// skip the layout pass.
       /// </summary>
       private void PerformRemove(IList<IMediaFrameModel> framesToRemove, IList<IPlaceholderModel> placeholdersToRemove, bool triggerLayout)
       {
           var removalOfFrames = (framesToRemove != null) && (framesToRemove.Any());
           var removalOfPlaceholders = (placeholdersToRemove != null) && (placeholdersToRemove.Any());
           if ((!removalOfFrames) && (!removalOfPlaceholders))
           {
               return;
           }

           // Frames and placeholders share one list of IIdentifyable so the tree scan below needs
           // a single Contains test per node.
           var itemsToRemove = new List<IIdentifyable>();
           if (removalOfFrames)
           {
               itemsToRemove.AddRange(framesToRemove);
           }

           if (removalOfPlaceholders)
           {
               itemsToRemove.AddRange(placeholdersToRemove);
           }

           // Both collections stay in bulk-change mode while nodes and items are removed; the
           // scopes close at the end of this block, before empty viewsets and constraints are
           // pruned.
           using (MediaFramesInternal.BeginBulkChange())
           using (ProtectedPlaceholders.BeginBulkChange())
           {
               var treeNodesToRemove = new List<TreeNode<LightDeskMediaData>>();
               RepresentationTree.Traverse((treeNode, input, output) =>
               {
                   // A node is matched by the item it represents: its placeholder if it is a
                   // placeholder node, otherwise its frame. Nodes whose item was cleared
                   // beforehand never match.
                   if (itemsToRemove.Contains(treeNode.Data.RepresentsPlaceholder() ? treeNode.Data.Placeholder : treeNode.Data.Frame))
                   {
                       treeNodesToRemove.Add(treeNode);
                   }
               }, treeNodesToRemove, treeNodesToRemove);

               RemoveTreeNodes(treeNodesToRemove, treeNode => treeNodesToRemove.Contains(treeNode));

               // remove items
               itemsToRemove.ForEach(item =>
               {
                   // An item that is not a frame is treated as a placeholder; frames additionally
                   // release the lock on their media root.
                   var frame = item as IMediaFrameModel;
                   if (frame != null)
                   {
                       MediaFramesInternal.Remove(frame);
                       UnlockMedia(frame.MediaRoot);
                   }
                   else
                   {
                       ProtectedPlaceholders.Remove(item as IPlaceholderModel);
                   }
               });

               // remove placeholders without a frame of type MediaFrame, as these placeholders would be lonely
               if (removalOfFrames)
               {
                   // A placeholder is lonely when its parent is a viewset and every child of that
                   // viewset is a placeholder; for example, a viewset with three gaps and no frame
                   // left contributes all three placeholders. This check only runs when frames
                   // were removed.
                   var lonelyPlaceholdersToRemove = new List<IPlaceholderModel>();
                   RepresentationTree.Traverse((treeNode, input, output) =>
                   {
                       if (treeNode.Data.RepresentsPlaceholder())
                       {
                           var owner = treeNode.Parent;

                           // lonely placeholders are placeholders that are within a viewset without any frame left, these are assigned as a gap at drop time.
                           if ((!lonelyPlaceholdersToRemove.Contains(treeNode.Data.Placeholder)) && (owner != null) && (owner.Data.RepresentsViewset()))
                           {
                               if (owner.Children.All(node => node.Data.RepresentsPlaceholder()))
                               {
                                   lonelyPlaceholdersToRemove.AddRange(owner.Children.Select(node => node.Data.Placeholder));
                               }
                           }
                       }
                   }, lonelyPlaceholdersToRemove, lonelyPlaceholdersToRemove);

                   // If the current placeholder is about to disappear, another element is selected
                   // before the lonely placeholders are removed.
                   var currentPlaceholder = CurrentPlaceholder;
                   if (lonelyPlaceholdersToRemove.Contains(currentPlaceholder))
                   {
                       SelectElementOnRemove(lonelyPlaceholdersToRemove, currentPlaceholder);
                   }

                   // Removal starts from the tree root and matches nodes by their placeholder,
                   // then the same placeholders are dropped from the collection.
                   RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> {RepresentationTree}, treeNode => (treeNode.Data.RepresentsPlaceholder() && (lonelyPlaceholdersToRemove.Contains(treeNode.Data.Placeholder))));
                   lonelyPlaceholdersToRemove.ForEach(placeholder => ProtectedPlaceholders.Remove(placeholder));
               }
           }

           // Runs on the whole tree after the bulk-change scopes have closed.
           RemoveEmptyViewsetNodes(RepresentationTree);

           // Drops every layout constraint that no remaining node references, which covers the
           // constraints of nodes removed above.
           RemoveOrphanedConstraints();

           if (triggerLayout)
           {
               PerformRequestLayout(false);
           }
       }

       /// <summary>
       /// Reorders the models shown in a viewset's leaves to match the expanded viewset.
       /// GetUpdateTranspositions computes the requested moves and, through its out parameter, the
       /// affected leaves. CalculatePermutation turns the moves into a full mapping, and positions
       /// mapped to themselves or without a leaf are dropped before the swap runs against the
       /// layout constraints. The returned leaves are the ones GetUpdateTranspositions reported.
       /// </summary>
       private IEnumerable<TreeNode<LightDeskMediaData>> PerformSwapUpdate(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset)
       {
           var leaves = viewsetContainer.GetLeaves().ToDictionary(leaf => (int)leaf.Data.AdditionalData[KeyAdditionalDataOrderPosition]);

           IList<TreeNode<LightDeskMediaData>> swapLeaves;
           var computedUpdate = GetUpdateTranspositions(viewsetContainer, expandedViewset, leaves, out swapLeaves);
           var permutation = CalculatePermutation(expandedViewset, computedUpdate);
           // For example, a permutation {1→1, 2→3, 3→2, 5→4} with leaves at positions 1 to 3 keeps
           // only 2→3 and 3→2.
           var permutatinWithoutIdentities = permutation.Where(transposition => !(transposition.Key == transposition.Value)).Where(transposition => leaves.ContainsKey(transposition.Key));

           var swapData = CreateSwapUpdateData(expandedViewset, leaves, permutatinWithoutIdentities);
           ExecuteSwapUpdate(LayoutConstraints, leaves, swapData);

           return swapLeaves;
        }
       /// <summary>
       /// Sets up a new frame's geometry in one of three modes, checked in this order: auto layout,
       /// viewset update, explicit placement. With none set, the geometry is left as is.
       /// Interaction is attached in every case.
       /// </summary>
       private void PrepareFrameOnAdd(IMediaFrameModel frame, Size visibleSize, Point anchor, int count, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            if (applyAutoLayout)
            {
                // apply auto layout
                frame.Width = 0;
                // Zero width and height are set and the other modes are skipped.
                frame.Height = 0;
            }
            else if (isViewsetUpate)
            {
                var localWidth = frame.Width;

                // reset width to enforce property change notification
                frame.Width = 0;

                // reset width as reset width does not allow adapting frame to empty space so reset and adapt frame
                frame.Width = localWidth;

                // and adapt frame to gaps, viewset here is never empty as it is guaranteed to at least have only gaps
                // only increment or equal increments are allowed, so adapt fits
                frame.Adapt(FrameAdaptMode.FitRoi);
            }
            else if (setProperties)
            {
                var x = anchor.X;
                var y = anchor.Y;
                // Size is a fraction of the visible area, and a zero or negative visible dimension
                // falls back to the default size. If the factor were 4, a visible width of 1000
                // would give a width of 250.
                var width = 0 < visibleSize.Width ? visibleSize.Width / DefaultFrameToVisibleSizeFactor : DefaultVisibleWidth;
                var height = 0 < visibleSize.Height ? visibleSize.Height / DefaultFrameToVisibleSizeFactor : DefaultVisibleHeight;

                FrameAdaptMode adaptMode;
                if (centeredAnchor)
                {
                    // A centred anchor becomes the frame's centre: with width 250 and anchor x
                    // 400, x becomes 275.
                    x -= width / 2;
                    y -= height / 2;
                    adaptMode = FrameAdaptMode.ShrinkToFitRoi;
                }
                else
                {
                    adaptMode = FrameAdaptMode.TopLeftAnchoredShrinkToFitRoi;
                }

                // count staggers successive frames diagonally by the default offsets; negative
                // anchor coordinates are raised to 0 before the offset is added.
                frame.X = (count * DefaultPositioningOffsetXDirection) + Math.Max(0, x);
                frame.Y = (count * DefaultPositioningOffsetYDirection) + Math.Max(0, y);
                frame.Width = width;
                frame.Height = height;
                // The position is then clamped into the visible area so the far edge stays inside:
                // with visible width 1000, width 250 and X 900, X becomes 750. Math.Min is applied
                // last, so the right-hand bound wins when the two bounds conflict.
                frame.X = Math.Min(Math.Max(0, frame.X), visibleSize.Width - frame.Width);
                frame.Y = Math.Min(Math.Max(0, frame.Y), visibleSize.Height - frame.Height);

                // Adapting happens after the clamp, so it works on the final position and size.
                frame.Adapt(adaptMode);
            }

            frame.SetInteraction(Interaction);
        }

        /// <summary>
        /// Mirrors PrepareFrameOnAdd for placeholders, but a viewset update leaves the placeholder
        /// unchanged, no adapt step follows placement, and no interaction is set.
        /// </summary>
        private void PreparePlaceholderOnAdd(IPlaceholderModel placeholder, Size visibleSize, Point anchor, int count, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            if (applyAutoLayout)
            {
                // apply auto layout
                placeholder.Width = 0;
                placeholder.Height = 0;
                return;
            }

            // nothing to do on viewset udpdate
            if (isViewsetUpate)
            {
                return;
            }

            if (!setProperties)
            {
                return;
            }

            var x = anchor.X;
            var y = anchor.Y;
            var width = 0 < visibleSize.Width ? visibleSize.Width / DefaultFrameToVisibleSizeFactor : DefaultVisibleWidth;
            var height = 0 < visibleSize.Height ? visibleSize.Height / DefaultFrameToVisibleSizeFactor : DefaultVisibleHeight;

            if (centeredAnchor)
            {
                x -= width / 2;
                y -= height / 2;
            }

            placeholder.X = (count * DefaultPositioningOffsetXDirection) + Math.Max(0, x);
            placeholder.Y = (count * DefaultPositioningOffsetYDirection) + Math.Max(0, y);
            placeholder.Width = width;
            placeholder.Height = height;
            placeholder.X = Math.Min(Math.Max(0, placeholder.X), visibleSize.Width - placeholder.Width);
            placeholder.Y = Math.Min(Math.Max(0, placeholder.Y), visibleSize.Height - placeholder.Height);
        }
       /// <summary>
       /// Finds constraints that no tree node references, comparing by reference, and removes them.
       /// The list is copied so matches can be struck from the copy while LayoutConstraints itself
       /// is enumerated. The cost is one full tree traversal per constraint.
       /// </summary>
       private void RemoveOrphanedConstraints()
       {
           var orphanedConstraints = new List<LayoutConstraint>(LayoutConstraints);
           foreach (var constraint in LayoutConstraints)
           {
               RepresentationTree.Traverse((node, input, output) =>
               {
                   // Node data may be null, in which case the node references no constraint.
                   if (ReferenceEquals(constraint, node.Data?.Constraint))
                   {
                       orphanedConstraints.Remove(constraint);
                   }
               }, orphanedConstraints, orphanedConstraints);
           }

           foreach (var orphanedConstraint in orphanedConstraints)
           {
               LayoutConstraints.Remove(orphanedConstraint);
           }
       }
       /// <summary>
       /// Leaves maximized mode: listeners on the maximized frame are detached, its saved state is
       /// restored, and the field is cleared.
       /// </summary>
       private void ResetMaximizeFrame(bool performUpdate)
       {
           MaximizedFrameChangeListener.DetachAll();

           RestoreMaximizedFrameInfo.Restore(ProtectedMaximizedFrame);

           ProtectedMaximizedFrame = null;

           if (performUpdate)
           {
               // The MaximizedFrame change is raised from a started task rather than inline, and
               // only when performUpdate is set.
               Task.Factory.StartNew(() => RaisePropertyChanged(() => MaximizedFrame));
           }
       }
       /// <summary>
       /// Chooses the element to select when currentElement is among the items being removed.
       /// Indices of remaining items are split around the current element's index. The lowest
       /// remaining index at or above it is preferred, otherwise the lowest one below it, otherwise
       /// nothing. For example, with items A to E, C current and B, C removed, the remaining
       /// indices 0, 3, 4 give D; with C, D, E removed only index 0 remains, giving A.
       /// </summary>
       private void SelectElementOnRemove(IEnumerable<IIdentifyable> itemsToRemove, IIdentifyable currentElement)
       {
           var items = GetItems();
           // Items not found in the list give -1 and are ignored.
           var removingIndices = itemsToRemove.Select(item => items.IndexOf(item)).Where(item => 0 <= item).ToList();
           var remainingElements = items.Select(item => items.IndexOf(item)).Where(item => !removingIndices.Contains(item)).ToList();

           var lowerIndices = new SortedSet<int>();
           var biggerIndices = new SortedSet<int>();
           foreach (var remainingElement in remainingElements)
           {
               if (remainingElement < items.IndexOf(currentElement))
               {
                   lowerIndices.Add(remainingElement);
               }
               else
               {
                   biggerIndices.Add(remainingElement);
               }
           }

           var nextItemToSelect = biggerIndices.Any() ? items[biggerIndices.First()] : lowerIndices.Any() ? items[lowerIndices.First()] : null;

           // The chosen item is cast both ways, so an item that is only a placeholder clears
           // CurrentMediaFrame and vice versa; with nothing left, both are cleared.
           CurrentPlaceholder = nextItemToSelect as IPlaceholderModel;
           CurrentMediaFrame = nextItemToSelect as IMediaFrameModel;
       }
        #endregion
    }
}
