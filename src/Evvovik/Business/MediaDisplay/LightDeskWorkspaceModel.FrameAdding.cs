/*
 * Adds media to a light-desk workspace as frames laid out in a representation tree with layout
 * constraints. LoadModels filters incoming summaries, checks that they can be added and that
 * enough memory is available, then resolves a media model for each. PerformAdd wraps the keyed add
 * path with the external dependency's PreAdd and PostAdd hooks and locks the media first. The
 * PerformAddFrames overloads run under a user-input lock with progress; they create or take
 * frames, attach them to tree nodes, hand them to the workspace's add routine and prune tree nodes
 * and constraints for frames that were not accepted.
 */
namespace Evvovik.Business.MediaDisplay
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.MediaBase.Memory;
    using VelnoLin.Business.MediaManagement.MediaSession;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions.Mixins;
    using VelnoLin.Tools.Types;
    using Evvovik.Business.MediaDisplay.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;

    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel, IMediaWorkspaceModelInternal,
        IMediaWorkspaceModel, IMediaWorkspaceBase, INotifyPropertyChanged, IMixinHost, IDataTargetBase<IMediaSummaryContainer>, IIdentifyable,
        IClosable, IDataTarget<IMediaSummaryContainer>, ISessionPersistenceAware, IMediaWorkspacePrototype, IDynamicMediaWorkspaceBase,
        ISidexisMediaWorkspaceModel, IInteractionHost, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost, IMaximizableFrameHost,
        ILightDeskWorkspacePublicModel, IViewFocusStateProvider, IExportableMediaWorkspace
    {
        #region ILightDeskWorkspacePublicModel

        #region IMediaWorkspaceModelInternal

        /// <summary>
        /// Builds the int-keyed model map that PerformAdd expects, keeping the caller's keys so
        /// leaves and positioning data with the same keys still match the models.
        /// </summary>
        private IDictionary<int, IMediaBaseModel> LoadModels(IDictionary<int, IMediaSummaryContainer> media)
        {
            // Entries with a null summary, no info, an empty Guid, or a viewset container are
            // dropped. For example, {0: summary with Guid G, 1: null} keeps only key 0.
            var models = media
                .Where(summary => summary.Value?.Info != null && Guid.Empty != summary.Value.Info.Guid && !(summary.Value is IViewsetContainer))
                .ToDictionary(summary => summary.Key, summary => summary.Value);
            // Only the filtered summaries are checked, so entries dropped above cannot cause the
            // whole add to be rejected.
            if (!CanAdd(models.Values))
            {
                throw new FenterixInvalidDataException($"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", models)}");
            }
            if (!IsEnoughMemoryAvailableToOpenMedia(models.Values))
            {
                throw new FenterixInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", models)}");
            }

            return models
                .ToDictionary(summary => summary.Key, summary => MediaManager.GetMediaModel<IMediaBaseModel>(summary.Value.Info.Guid));
        }
        #endregion


        private IEnumerable<LayoutConstraint> PerformAdd(ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves,
            IDictionary<int, IMediaBaseModel> models, IDictionary<int, Rect> positioningData)
        {
            // Read once into a local so that PreAdd and PostAdd go to the same instance.
            var instanceExternalDependency = InstanceExternalDependency;
            instanceExternalDependency?.PreAdd(models.Values);
            // Locking happens before any frame is created, so a failure here throws with no frames
            // or tree changes made.
            if (!TryLockMedia(models.Values, false))
            {
                throw new VelnoLin.Business.MediaManagement.Contracts.Exceptions.FenterixLockMediaException($"Could not lock media models {string.Join(", ", models.Values)}");
            }

            // Item1 holds the frames the workspace accepted, and Item2 holds the layout
            // constraints kept for those frames.
            var addResult = PerformAddFrames(expandedViewset, leaves, models, positioningData);
            MediaCheck.CheckAcquisitionWasInterrupted(models.Values.ToList());
            instanceExternalDependency?.PostAdd(addResult.Item1);

            return addResult.Item2;
        }

        private IList<IMediaFrameModel> PerformAddFrames(IEnumerable<TreeNode<LightDeskMediaData>> treeNodes,
            ICollection<IMediaFrameModel> framesToAdd, IEnumerable<ExpandedViewset> viewsetContents, Point anchor, bool centeredAnchor, bool setProperties, bool enforceLayout)
        {
            foreach (var treeNode in treeNodes)
            {
                RepresentationTree.Add(treeNode);
            }
            // Aggregate seeds one list and appends the placeholders of every expanded viewset, so
            // DoAdd receives a single flat placeholder list.
            var addedFrames = DoAdd(framesToAdd, viewsetContents.Aggregate(new List<IPlaceholderModel>(),
                (placeholders, viewsetContent) =>
                {
                    placeholders.AddRange(viewsetContent.Placeholders.Values);
                    return placeholders;
                }), anchor, centeredAnchor, setProperties, enforceLayout);
            // Starting at the root, removes every tree node whose frame was requested but not
            // returned by DoAdd.
            RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }, treeNode =>
                framesToAdd
                    .Where(frame => !addedFrames.Contains(frame))
                    .Contains(treeNode.Data?.Frame));
            RemoveOrphanedConstraints();
            // Walks the whole tree and registers each node's constraint that is not already in
            // LayoutConstraints. The Contains check keeps a shared constraint from being added
            // twice.
            RepresentationTree.Traverse<object, object>((treeNode, input, output) =>
            {
                var layoutConstraint = treeNode.Data?.Constraint;
                if (layoutConstraint != null && !LayoutConstraints.Contains(layoutConstraint))
                {
                    LayoutConstraints.Add(layoutConstraint);
                }
            }, input: null, output: null);
            PerformRequestLayout(false);
            return addedFrames;
        }

        private IList<IMediaFrameModel> PerformAddFrames(ICollection<TreeNode<LightDeskMediaData>> treeNodes,
            ICollection<IMediaFrameModel> predefinedFrames, Point anchor, bool centeredAnchor, bool setProperties, bool enforceLayout)
        {
            // The lock is disposed when the using block ends, including when an exception is
            // thrown.
            using (UserInputController.LockWithProgress())
            {
                var expandedViewsets = default(IList<ExpandedViewset>);
                // When predefinedFrames is null, frames are built from the tree nodes and the out
                // parameter receives the expanded viewsets. Otherwise it stays null and is
                // replaced by an empty list, so no placeholders are added.
                var framesToAdd = predefinedFrames ?? CreateFrames(treeNodes, out expandedViewsets);
                return PerformAddFrames(treeNodes, framesToAdd, expandedViewsets ?? new List<ExpandedViewset>(), anchor, centeredAnchor, setProperties, enforceLayout);
            }
        }

        private Tuple<IList<IMediaFrameModel>, IEnumerable<LayoutConstraint>> PerformAddFrames(ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves,
            IDictionary<int, IMediaBaseModel> models, IDictionary<int, Rect> positioningData)
        {
            using (UserInputController.LockWithProgress())
            {
                var framesToAdd = new Dictionary<int, IMediaFrameModel>();
                var constraintsPerFrame = new Dictionary<int, LayoutConstraint>();

                var allMediaFrames = CreateFrames(models.Values);
                // Pairs each new frame with the viewset constraint whose item Guid equals the
                // frame's media root Guid. A match yields a constraint keyed by the frame's own
                // Guid with the same bounding box. A frame with no match gets no constraint.
                var newConstraints = allMediaFrames
                    .Join(expandedViewset.MediaConstraints,
                        frame => frame.MediaRoot.Guid,
                        constraint => constraint.Value.ItemGuid,
                        (frame, constraint) => new
                        {
                            constraintsPerFrame = new LayoutConstraint(frame.Guid, constraint.Value.BoundingBox)
                        })
                    .Select(v => v.constraintsPerFrame)
                    .ToList();

                foreach (var leaf in leaves)
                {
                    // Every leaf key must also be a key in models, or the indexer throws.
                    leaf.Value.Data.Model = models[leaf.Key];
                    // SingleOrDefault yields null when no frame has this model's Guid and throws
                    // when more than one does.
                    framesToAdd.Add(leaf.Key, allMediaFrames.SingleOrDefault(frame => frame.MediaRoot.Guid == leaf.Value.Data.Model.Guid));
                    leaf.Value.Data.Frame = framesToAdd[leaf.Key];
                    // The constraint is null when the frame had no matching viewset constraint,
                    // and that null is stored and later returned.
                    constraintsPerFrame.Add(leaf.Key, newConstraints.SingleOrDefault(constraint => constraint.ItemGuid == leaf.Value.Data.Frame.Guid));
                    leaf.Value.Data.Constraint = constraintsPerFrame[leaf.Key];
                }
                var autoRequestLayout = AutoRequestLayout;
                var visibleSize = VisibleSize;
                foreach (var frameToAdd in framesToAdd)
                {
                    // positioningData must hold a rectangle for every leaf key, because each
                    // frame's position and size are copied from it.
                    var positioning = positioningData[frameToAdd.Key];
                    frameToAdd.Value.X = positioning.X;
                    frameToAdd.Value.Y = positioning.Y;
                    frameToAdd.Value.Width = positioning.Width;
                    frameToAdd.Value.Height = positioning.Height;
                }
                // Publishes the frames with no placeholders and a default anchor, using the
                // auto-layout flag and visible size captured above.
                var addedFrames = DoPublishedAdd(framesToAdd.Values, new List<IPlaceholderModel>(), visibleSize, default(Point), false,
                        autoRequestLayout, setProperties: true, isViewsetUpate: false);
                // For example, with leaf keys 0, 1 and 2, if frame 1 is rejected, then its tree
                // node and constraint are removed and only the constraints for keys 0 and 2 are
                // returned.
                var notAddedFrames = framesToAdd
                    .Where(frame => !addedFrames.Contains(frame.Value))
                    .ToDictionary(frame => frame.Key, frame => frame.Value);
                RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }, treeNode => notAddedFrames.Values.Contains(treeNode.Data?.Frame));
                foreach (var notAddedFrame in notAddedFrames)
                {
                    constraintsPerFrame.Remove(notAddedFrame.Key);
                }
                return new Tuple<IList<IMediaFrameModel>, IEnumerable<LayoutConstraint>>(addedFrames, constraintsPerFrame.Values);
            }
        }
        #endregion
    }
}
