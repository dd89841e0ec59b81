/*
 * Turns light-desk tree nodes into media frames and adds frames and placeholders to the workspace.
 * CreateInitialTreeNodesOnAdd wraps each summary container in a new tree node and expands viewsets
 * up front; CreateFrames then builds frames for viewset leaves and for plain nodes, and stores
 * each frame and layout constraint in the node data. DoAdd hands frames and placeholders to
 * DoPublishedAdd, which handles placeholders first and frames second under one progress sequence,
 * so the progress count runs on across both. DoMaximizeFrame sizes a frame to the visible area,
 * and the GetViewsetContainers overloads search RepresentationTree for viewset nodes.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.MediaDisplay
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        /// <summary>
        /// Viewset nodes are handled before the other nodes, so their frames come first in the
        /// result. Each viewset node is expected to carry its expanded viewset under
        /// KeyAdditionalDataExpandedViewset, as CreateInitialTreeNodesOnAdd stores it; each one
        /// found is also handed back through expandedViewsets.
        /// </summary>
        private List<IMediaFrameModel> CreateFrames(ICollection<TreeNode<LightDeskMediaData>> treeNodes, out IList<ExpandedViewset> expandedViewsets)
        {
            expandedViewsets = new List<ExpandedViewset>();

            var res = new List<IMediaFrameModel>();

            // Get the viewsets:
            var viewsetNodes = treeNodes.Where(treeNode => treeNode.Data.RepresentsViewset()).ToList();
            var nonViewsetNodes = treeNodes.Where(treeNode => !treeNode.Data.RepresentsViewset()).ToList();
            foreach (var viewsetNode in viewsetNodes)
            {
                // Placeholder leaves and leaves without a model are skipped, so they never receive
                // a frame or a constraint.
                var leaves = viewsetNode.GetLeaves().Where(leaf => !leaf.Data.RepresentsPlaceholder() && leaf.Data.Model != null).ToList();

                var frames = CreateFrames(leaves.Select(leaf => leaf.Data.Model).ToList());

                var expandedViewset = (ExpandedViewset)viewsetNode.Data.AdditionalData[KeyAdditionalDataExpandedViewset];
                expandedViewsets.Add(expandedViewset);

                // Pairs each frame with the viewset constraint whose ItemGuid equals the frame's
                // media root Guid, and keys the bounding box by the frame's own Guid instead. A
                // frame with no matching constraint gets no LayoutConstraint.
                var constraints = frames
                    .Join(expandedViewset.MediaConstraints, frame => frame.MediaRoot.Guid, constraint => constraint.Value.ItemGuid, (frame, constraint) => new LayoutConstraint(frame.Guid, constraint.Value.BoundingBox))
                    .ToList();

                foreach (var leaf in leaves)
                {
                    // SingleOrDefault throws if two frames share the leaf's media Guid; a leaf
                    // whose model produced no frame gets null.
                    leaf.Data.Frame = frames.SingleOrDefault(frame => frame?.MediaRoot?.Guid == leaf.Data.Model.Guid);
                    // With a null frame the right side is null, so no constraint matches and
                    // Constraint stays null.
                    leaf.Data.Constraint = constraints.SingleOrDefault(constraint => constraint?.ItemGuid == leaf.Data.Frame?.Guid);

                    if (leaf.Data.Frame != null)
                    {
                        res.Add(leaf.Data.Frame);
                    }                  
                }

                leaves.RemoveAll(treeNode => treeNode.Data.Frame == null);

                // The expanded viewset is replaced by the plain viewset, so after this loop the
                // node data keeps only the viewset itself.
                viewsetNode.Data.AdditionalData[KeyAdditionalDataViewset] = expandedViewset.Viewset;
                viewsetNode.Data.AdditionalData.Remove(KeyAdditionalDataExpandedViewset); // Remove expanded viewset, because it was only used intermediate
            }


            // Add all other frames to the result so they are also getting added to the visible frames:
            foreach(var treeNode in nonViewsetNodes)
            {
                // Each plain node gets its own frame-creation call with just its model.
                var singleFrames = CreateFrames(new[] { treeNode.Data.Model });

                treeNode.Data.Frame = singleFrames.SingleOrDefault(frame => frame?.MediaRoot?.Guid == treeNode.Data.Model.Guid); 

                if (treeNode.Data.Frame != null)
                {
                    res.Add(treeNode.Data.Frame);
                }
            }

            nonViewsetNodes.RemoveAll(treeNode => treeNode.Data.Frame == null);                              

            return res;
        }

        /// <summary>
        /// Creates one fresh node per container. A viewset container with Info is kept only when
        /// TryExpandViewset returns a result, and that node then carries the expanded viewset for
        /// CreateFrames. Any other container, including a viewset container whose Info is null,
        /// becomes a plain node.
        /// </summary>
        private IDictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer> CreateInitialTreeNodesOnAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            var resDictionary = new Dictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>();

            foreach (var medaiSummaryContainer in mediaSummaryContainers)
            {
                var treeNode = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData()
                };

                var viewsetContainer = medaiSummaryContainer as IViewsetContainer;
                if (viewsetContainer?.Info != null)
                {
                    var expandedViewset = TryExpandViewset(viewsetContainer.Info.Guid);

                    if (expandedViewset != null)
                    {
                        treeNode.Data.AdditionalData[KeyAdditionalDataExpandedViewset] = expandedViewset;

                        resDictionary.Add(treeNode, medaiSummaryContainer);
                    }
                }
                else
                {
                    resDictionary.Add(treeNode, medaiSummaryContainer);
                }              
            }

            return resDictionary;
        }

        private IList<IMediaFrameModel> DoAdd(ICollection<IMediaFrameModel> frames, ICollection<IPlaceholderModel> placeholders, Point anchor, bool centeredAnchor, bool setProperties = true, bool enforceLayout = false)
        {
            Logger.DebugFormat($"DoAdd called with {frames.Count} frames and {placeholders.Count} placeholders.");

            PerformMaximizeFrame(null);

            // Auto layout runs when the caller forces it or when AutoRequestLayout is on.
            var applyAutoLayout = enforceLayout || AutoRequestLayout;

            var visibleSize = VisibleSize;

            var addedFrames = DoPublishedAdd(frames, placeholders, visibleSize, anchor, centeredAnchor, applyAutoLayout, false, setProperties);

            // When nothing was added, the current placeholder and the current frame are left as
            // they were.
            if (!addedFrames.Any())
            {
                return addedFrames;
            }

            // The last added frame becomes current and the placeholder selection is cleared.
            CurrentPlaceholder = null;
            CurrentMediaFrame = addedFrames.Last();

            return addedFrames;
        }

     
        /// <summary>
        /// RestoreMaximizedFrameInfo is built from the frame before its size and position are
        /// changed below.
        /// </summary>
        private void DoMaximizeFrame(IMediaFrameModel frame)
        {
            RestoreMaximizedFrameInfo = new MaximizedFrameInfo(frame);

            if (frame is IMediaFrameRasterImageModel rasterFrame)
            {
                // For raster frames, every change of AccomodatedRotation resizes the frame to
                // VisibleSize and fits it to its region of interest again. The first sizing below
                // uses ProtectedVisibleSize instead.
                MaximizedFrameChangeListener.Attach(rasterFrame, item => item.AccomodatedRotation, () =>
                {
                    rasterFrame.Width = VisibleSize.Width;
                    rasterFrame.Height = VisibleSize.Height;
                    rasterFrame.Adapt(FrameAdaptMode.ZoomToFitRoi);
                });
            }

            // The frame fills the visible area from the origin and is then zoomed to fit its
            // region of interest.
            frame.Width = ProtectedVisibleSize.Width;
            frame.Height = ProtectedVisibleSize.Height;

            frame.X = 0;
            frame.Y = 0;

            frame.Adapt(FrameAdaptMode.ZoomToFitRoi);

            ProtectedMaximizedFrame = frame;

#pragma warning disable 4014
            // The property change is raised on a task that is not awaited (warning 4014 is
            // suppressed), so listeners can be notified after this method has returned.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                RaisePropertyChanged(() => MaximizedFrame);
            });
#pragma warning restore 4014
        }

        /// <summary>
        /// The progress total is frames plus placeholders, for example 3 + 2 = 5. Placeholders are
        /// processed first because their call is an argument, and the count they return (2) is the
        /// starting count for frames, so progress runs 1 to 5. Only the frames are returned.
        /// </summary>
        private IList<IMediaFrameModel> DoPublishedAdd(ICollection<IMediaFrameModel> frames, ICollection<IPlaceholderModel> placeholders, Size visibleSize, Point anchor, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            using (var progress = ProgressSequenceFactory())
            {
                progress.PublishStart(Evvovik.Sidexis.Common.Resources.Properties.Resources.Progress_PreparingDisplay, 0, 0, frames.Count + placeholders.Count);

                var resFrames = DoPublishedAddForFrames(progress, frames, visibleSize, anchor, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties,
                    DoPublishedAddForPlaceholders(progress, placeholders, visibleSize, anchor, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties));

                return resFrames;     
            }
        }     

        private IList<IMediaFrameModel> DoPublishedAddForFrames(IProgressSequence progress, IEnumerable<IMediaFrameModel> frames, Size visibleSize, Point anchor, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties, int count)
        {
            var resFrames = new List<IMediaFrameModel>();

            // Every frame gets DefaultPadding before it is prepared.
            foreach (var frame in frames.ForEach(frame => frame.Padding = DefaultPadding))
            {
                try
                {
                    // The running count is passed on, so it includes the placeholders and the
                    // frames already handled.
                    PrepareFrameOnAdd(frame, visibleSize, anchor, count, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties);

                    MediaFramesInternal.Add(frame);

                    // A frame counts as added only if MediaFramesInternal still holds it after
                    // Add, so a frame the collection does not keep is left out of the result.
                    if (MediaFramesInternal.Contains(frame))
                    {
                        resFrames.Add(frame);
                    }
                }
                catch (FenterixBaseException e)
                {
                    // Only FenterixBaseException is caught here: the frame is skipped, the error
                    // is logged and a confirm message naming the media is published. Any other
                    // exception leaves the loop, and the progress sequence is disposed by the
                    // using block in DoPublishedAdd.
                    Logger.Error(string.Format("Couldn't prepare frame for media root with ID={0}.", frame.MediaRoot.Guid), e);
                    EventAggregator.GetEvent<VelnoLin.Business.Model.Contracts.Events.ConfirmMessageEvent>().Publish(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(string.Format(Evvovik.MediaDisplay.Resources.Properties.Resources.ErrDisplayingMedia, frame.MediaRoot.Name, frame.MediaRoot.MediaDescriptor.Category, e.Message), null));
                }
                finally
                { 
                    // Progress moves on for every frame, including frames that failed.
                    progress.PublishProgress(++count);
                }          
            }

            return resFrames;
        }

        /// <summary>
        /// The count covers every placeholder tried, failed ones included, so the returned value
        /// equals the number of placeholders. Each placeholder is prepared with the number of
        /// placeholders before it.
        /// </summary>
        private int DoPublishedAddForPlaceholders(IProgressSequence progress, IEnumerable<IPlaceholderModel> placeholders, Size visibleSize, Point anchor, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            var count = 0;
            var resPlaceholders = new List<IPlaceholderModel>();

            foreach (var placeholder in placeholders)
            {
                try
                {
                    PreparePlaceholderOnAdd(placeholder, visibleSize, anchor, count, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties);

                    resPlaceholders.Add(placeholder);
                }
                catch (FenterixBaseException e)
                {
                    // A failed placeholder is only logged; unlike a failed frame, no message is
                    // published.
                    Logger.Error(string.Format("Couldn't prepare placeholder with identifiable ID={0}.", placeholder.Guid), e);
                }
                finally
                {
                    progress.PublishProgress(++count);
                }
            }

            if (resPlaceholders.Any())
            {
                // Placeholders that were prepared without error are added together, once the loop
                // is done.
                ProtectedPlaceholders.AddRange(resPlaceholders);
            }

            return count;
        }

        /// <summary>
        /// Frames whose width or height is almost zero get the shared minimum for that side, and
        /// each side is checked on its own. For example, a frame of 0 x 120 becomes
        /// MinMediaFrameWidth x 120.
        /// </summary>
        private void FixIncorrectLayoutSizes(IEnumerable<IMediaFrameModel> frames)
        {
            frames.Where(frame => global::FloatingPointExtensions.AlmostEqual(frame.Width, 0) ||
                global::FloatingPointExtensions.AlmostEqual(frame.Height, 0))
                .ForEach(frame =>
                {
                    Logger.Error($"Replacing incorrect frame size from light desk auto layout for frame {frame}");

                    if (global::FloatingPointExtensions.AlmostEqual(frame.Width, 0))
                    {
                        frame.Width = Evvovik.Sidexis.Business.Common.Contracts.SharedProperties.MinMediaFrameWidth;
                    }

                    if (global::FloatingPointExtensions.AlmostEqual(frame.Height, 0))
                    {
                        frame.Height = Evvovik.Sidexis.Business.Common.Contracts.SharedProperties.MinMediaFrameHeight;
                    }
                });
        }

        private IEnumerable<TreeNode<LightDeskMediaData>> GetViewsetContainers()
        {
            var viewsetContainers = new List<TreeNode<LightDeskMediaData>>();

            // The same list is passed as both the input and the output of the traversal, and the
            // callback adds each viewset node to it.
            RepresentationTree.Traverse(
                (TreeNode<LightDeskMediaData> treeNode, List<TreeNode<LightDeskMediaData>> input, List<TreeNode<LightDeskMediaData>> output) =>
                {
                    if (treeNode.Data.RepresentsViewset())
                    {
                        viewsetContainers.Add(treeNode);
                    }
                }, viewsetContainers, viewsetContainers);

            return viewsetContainers;
        }

        /// <summary>
        /// Only viewset nodes whose model Guid equals the payload's ViewsetScanGuid are collected,
        /// so more than one node is returned if several match.
        /// </summary>
        private IList<TreeNode<LightDeskMediaData>> GetViewsetContainers(ViewsetChangedPayload payload)
        {
            var viewsetContainers = new List<TreeNode<LightDeskMediaData>>();

            RepresentationTree.Traverse(
                (TreeNode<LightDeskMediaData> treeNode, List<TreeNode<LightDeskMediaData>> input, List<TreeNode<LightDeskMediaData>> output) =>
                {
                    if (treeNode.Data.RepresentsViewset() && treeNode.Data.Model.Guid == payload.ViewsetScanGuid)
                    {
                        viewsetContainers.Add(treeNode);
                    }
                }, viewsetContainers, viewsetContainers);

            return viewsetContainers;
        }

        /// <summary>
        /// When a free-line drawing finishes, a new free-line drawing interaction is set, so the
        /// user can go on drawing. After any other interaction the workspace switches to
        /// NoSpecificInteraction.
        /// </summary>
        private void InteractionFinished(IInteraction interaction)
        {
            if (interaction is FreeLineDrawingInteraction)
            {
                SetInteraction(new FreeLineDrawingInteraction());            
            }
            else
            {
                SetInteraction(new NoSpecificInteraction());
            }
                        
        }
    }
}
