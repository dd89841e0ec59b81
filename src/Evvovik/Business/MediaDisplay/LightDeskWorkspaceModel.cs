/*
 * Rebuilds a light desk workspace from saved session data. Versioned mapper definitions read and
 * write auto-layout state, placeholders, layout constraints and viewset info. Reading viewset info
 * goes through ViewsetInfoTrigger, whose setter rebuilds the representation tree from the current
 * frames, placeholders and constraints. When a viewset is stored, it is expanded again by guid.
 * Frames and placeholders that belong to it are grouped under one container node, and the others
 * become top-level nodes. ViewsetInfo and the tree rebuild both run inside ExecuteWithProcessLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;


namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Processes layouting, viewset hosting and (media-)frame binding.
    /// </summary>
    
    [CLSCompliant(false)]
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel, ILightDeskWorkspacePublicModel
    {
        [MapperInitialization]
        private static void InitializeMapper()
        {
            // The nested DTO map is defined before the workspace maps, because the V3 and V4 maps
            // read a ViewsetWorkspaceHelperDto through MetaDataMapper.
            ViewsetWorkspaceHelperDto.DefineNestedClassMapV1();

            // Registers one map per version, 1 to 4, so data saved in any of these layouts can
            // still be read.
            DefineMapV1();
            DefineMapV2();
            DefineMapV3();
            DefineMapV4();
        }

        private static void DefineMapV4()
        {
            MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(4, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel")
                .Prop(instance => instance.ProtectedAutoRequestLayout, nameof(AutoRequestLayout))
                .Prop(instance => instance.ViewsetInfo)
                .List(instance => instance.Placeholders)
                .List(instance => instance.LayoutConstraints)
                .Action((instance, meta) =>
                {
                    // Saves only the guid of the current placeholder, or Guid.Empty when there is
                    // none.
                    meta.SetValue(nameof(CurrentPlaceholder), "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel", 4, instance.CurrentPlaceholder?.Guid ?? Guid.Empty);
                }, (meta, instance) =>
                {
                    // Restores the current placeholder by looking its guid up in Placeholders, so
                    // the result is null when no restored placeholder has that guid.
                    instance.CurrentPlaceholder = instance.Placeholders.FirstOrDefault(placeholder => placeholder.Guid == meta.GetValue<Guid>(nameof(CurrentPlaceholder)));
                })
                .Action(null, (meta, instance) =>
                {
                    // Writes to ViewsetInfoTrigger rather than ViewsetInfo on read, so loading the
                    // data rebuilds the representation tree instead of just storing the DTO.
                    instance.ViewsetInfoTrigger = meta.GetValue<ViewsetWorkspaceHelperDto>(nameof(ViewsetInfo), MetaDataMapper);
                });
        }

        private static void DefineMapV3()
        {
            MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(3, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel")
                .Prop(instance => instance.ProtectedAutoRequestLayout, nameof(AutoRequestLayout))
                .Prop(instance => instance.ViewsetInfo)
                .List(instance => instance.Placeholders)
                .List(instance => instance.LayoutConstraints)
                .Action(null, (meta, instance) =>
                {
                    // Same restore hook as in V4: reading the viewset info triggers the tree
                    // rebuild.
                    instance.ViewsetInfoTrigger = meta.GetValue<ViewsetWorkspaceHelperDto>(nameof(ViewsetInfo), MetaDataMapper);
                });
        }

        private static void DefineMapV2()
        {
            MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(2, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel")
                .Prop(i => i.ProtectedAutoRequestLayout, nameof(AutoRequestLayout))
                .List(i => i.Placeholders)
                .List(i => i.LayoutConstraints);
        }

        private static void DefineMapV1()
        {
            MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(1, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel", true)
                          .Prop(i => i.ProtectedAutoRequestLayout, nameof(AutoRequestLayout));
        }


        #region CONSTANTS

        private const string DEFAULT_NAME_FOREGROUND_VIEWSET_UPDATE_THREAD = "ForegroundViewsetUpdateThread";

        #endregion


        #region INSTANCE FIELDS

        private bool _isLayoutOngoing;

        #endregion


        #region IMPLEMENTATION

        #region Layouting Functionality




        #region Viewset Host

        /// <summary>
        /// Default: null
        /// If the expanded viewset host contains an actual viewset definition, this value is set.
        /// If no viewset is taking place, then this ModelInfoDto will not be written to the database.
        /// </summary>
        protected ViewsetWorkspaceHelperDto ViewsetInfo
        {
            // The read happens under the process lock, the same lock the setter and the tree
            // rebuild use.
            get { return (ViewsetWorkspaceHelperDto)ExecuteWithProcessLock(GetViewsetInfo, null); }

            set
            {
                ExecuteWithProcessLock(data =>
                {
                    // Clearing before adding keeps at most one entry in ViewsetInformation through
                    // this setter, and assigning null leaves it empty.
                    ViewsetInformation.Clear();
                    if (value != null)
                    {
                        ViewsetInformation.Add(value);
                    }

                    return null;
                }, null);
            }
        }

        /// <summary>
        /// A write-only hook in practice: the getter just forwards to ViewsetInfo, and the setter
        /// does not store the value at all but uses it to build the representation tree.
        /// </summary>
        protected ViewsetWorkspaceHelperDto ViewsetInfoTrigger
        {
            get { return ViewsetInfo; }
            set {
                ExecuteWithProcessLock(data =>
                {
                    CreateRepresentationTreeOnSessionRestore(value);

                    return null;
                }, null);
            }
        }


        /// <summary>
        /// Consumes the frames list: it removes each frame and each matched constraint as it goes,
        /// so callers must pass copies. Frames listed in viewsetFrameGuids go under
        /// viewsetContainer and the rest are appended to treeNodesToBeAdded, which is also
        /// returned.
        /// </summary>
        private static ICollection<TreeNode<LightDeskMediaData>> CreateTreeNodesForFramesOnSessionRestore(ICollection<IMediaFrameModel> frames, ICollection<LayoutConstraint> layoutConstraints, IDictionary<int, LayoutConstraint> expandedConstraints, TreeNode<LightDeskMediaData> viewsetContainer, ICollection<Guid> viewsetFrameGuids, ICollection<TreeNode<LightDeskMediaData>> treeNodesToBeAdded)
        {
            var isViewset = viewsetContainer != null;
            while (frames.Any())
            {
                IMediaFrameModel frame = frames.First();
                TreeNode<LightDeskMediaData> frameTreeNode = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData
                    {
                        Frame = frame,
                        Model = frame.MediaRoot,
                        Constraint = layoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == frame.Guid)
                    }
                };
                // Removing the matched constraint stops a later frame or placeholder from matching
                // it again. When there is no match, Remove(null) just does nothing.
                layoutConstraints.Remove(frameTreeNode.Data.Constraint);
                if (isViewset && viewsetFrameGuids.Contains(frame.Guid))
                {
                    // Finds the expanded viewset slot by comparing bounding boxes with
                    // AlmostEqual. For example, with slots 0 at (0,0,0.5,1) and 1 at
                    // (0.5,0,0.5,1), a frame whose constraint is (0.5,0,0.5,1) matches slot 1. A
                    // frame without a constraint matches nothing.
                    var enumerable = expandedConstraints.Where(item => frameTreeNode.Data.Constraint != null && frameTreeNode.Data.Constraint.BoundingBox.Location.X.AlmostEqual(item.Value.BoundingBox.Location.X) && frameTreeNode.Data.Constraint.BoundingBox.Location.Y.AlmostEqual(item.Value.BoundingBox.Location.Y) && frameTreeNode.Data.Constraint.BoundingBox.Size.Width.AlmostEqual(item.Value.BoundingBox.Size.Width) && frameTreeNode.Data.Constraint.BoundingBox.Size.Height.AlmostEqual(item.Value.BoundingBox.Size.Height)).ToList();
                    if (enumerable.Any())
                    {
                        // If several slots match, the first key wins. If none match, no order
                        // position is set.
                        frameTreeNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = enumerable.First().Key;
                    }

                    viewsetContainer.Add(frameTreeNode);
                }
                else
                {
                    treeNodesToBeAdded.Add(frameTreeNode);
                }

                frames.Remove(frame);
            }

            return treeNodesToBeAdded;
        }

        /// <summary>
        /// Works like the frame helper but for placeholders. Membership in the viewset is decided
        /// by ViewsetHostModelGuid, and the order position comes from the placeholder itself rather
        /// than from a geometry match.
        /// </summary>
        private static IEnumerable<TreeNode<LightDeskMediaData>> CreateTreeNodesForPlaceholdersOnSessionRestore(ICollection<IPlaceholderModel> placeholders, ICollection<LayoutConstraint> layoutConstraints, TreeNode<LightDeskMediaData> viewsetContainer, ICollection<TreeNode<LightDeskMediaData>> treeNodesToBeAdded)
        {
            var isViewset = viewsetContainer != null;
            // Guid.Empty is only a placeholder value when no viewset exists, because the isViewset
            // check guards its use.
            var viewsetModelGuid = isViewset ? viewsetContainer.Data.Model.Guid : Guid.Empty;
            while (placeholders.Any())
            {
                IPlaceholderModel placeholder = placeholders.First();
                TreeNode<LightDeskMediaData> placeholderTreeNode = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData
                    {
                        Placeholder = placeholder,
                        Constraint = layoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == placeholder.Guid)
                    }
                };
                layoutConstraints.Remove(placeholderTreeNode.Data.Constraint);
                if (isViewset && placeholder.ViewsetHostModelGuid == viewsetModelGuid)
                {
                    placeholderTreeNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = placeholder.OrderPosition;

                    viewsetContainer.Add(placeholderTreeNode);
                }
                else
                {
                    treeNodesToBeAdded.Add(placeholderTreeNode);
                }

                placeholders.Remove(placeholder);
            }

            return treeNodesToBeAdded;
        }


        #endregion

        /// <summary>
        /// The tree is rebuilt only from an empty representation tree. If the tree already has
        /// children, or there are no frames and no placeholders, the method returns without
        /// changes.
        /// </summary>
        private void CreateRepresentationTreeOnSessionRestore(ViewsetWorkspaceHelperDto value)
        {
            if (RepresentationTree.Children.Count != 0)
            {
                return;
            }

            // Copies are needed because both helper methods empty the lists they are given.
            List<IMediaFrameModel> frames = new List<IMediaFrameModel>(MediaFrames);
            List<IPlaceholderModel> placeholders = new List<IPlaceholderModel>(Placeholders);
            List<LayoutConstraint> layoutConstraints = new List<LayoutConstraint>(LayoutConstraints);

            if (!frames.Any() && !placeholders.Any())
            {
                return;
            }

            // Restored frames all get DefaultPadding before any tree node is created.
            frames.ForEach(frame => frame.Padding = DefaultPadding);

            var viewsetGuid = value?.ViewsetGuid ?? Guid.Empty;
            TreeNode<LightDeskMediaData> viewsetContainer = null;
            IDictionary<int, LayoutConstraint> expandedViewsetConstraints = null;
            // A Guid.Empty or null value means no viewset, so every frame and placeholder becomes
            // a top-level node.
            var isViewsetToBeExpanded = Guid.Empty != viewsetGuid;
            if (isViewsetToBeExpanded)
            {
                // Expand the viewset.
                ExpandedViewset expandedViewset = TryExpandViewset(viewsetGuid);
                if (expandedViewset == null)
                {
                    // A saved viewset guid that can no longer be expanded is treated as invalid
                    // data, and loading stops.
                    throw new FenterixInvalidDataException("The viewset data to be loaded is invalid.");
                }
                // Media and placeholder constraints are merged into one lookup by order position.
                // ToDictionary throws if the two sets share a key.
                expandedViewsetConstraints = expandedViewset.MediaConstraints.Concat(expandedViewset.PlaceholderConstraints).ToDictionary(item => item.Key, item => item.Value);
                
                viewsetContainer = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData
                    {
                        Model = expandedViewset.ScanModel
                    }
                };

                // The container node takes the saved constraint of the viewset model itself, and
                // that constraint is removed so no child can match it.
                viewsetContainer.Data.Constraint = layoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == viewsetContainer.Data.Model.Guid);
                // This flag marks the container as coming from a session restore.
                viewsetContainer.Data.AdditionalData[KeyAdditionalDataIsSessionRestoredViewset] = true;
                layoutConstraints.Remove(viewsetContainer.Data.Constraint);

            }
            // The frames are processed first, then the placeholders, into one list. When a viewset
            // exists, its container is seeded as the first entry, so it comes before the other
            // top-level nodes in RepresentationTree.
            foreach (TreeNode<LightDeskMediaData> node in CreateTreeNodesForPlaceholdersOnSessionRestore(placeholders, layoutConstraints, viewsetContainer, CreateTreeNodesForFramesOnSessionRestore(frames, layoutConstraints, expandedViewsetConstraints, viewsetContainer, value?.FrameGuids, !isViewsetToBeExpanded ? new List<TreeNode<LightDeskMediaData>>() : new List<TreeNode<LightDeskMediaData>> {viewsetContainer})))
            {
                RepresentationTree.Add(node);
            }
            // The viewset change is handled again only when auto layout is on. The current
            // element's order position is passed along.
            if (isViewsetToBeExpanded && AutoRequestLayout)
            {
                // Toggle layout for ViewsetInfoTrigger
                PerformHandleViewsetChanged(new ViewsetChangedPayload(viewsetGuid, TryGetOrderPositionOfCurrentElement(), false));
            }
        }
        #endregion

        #endregion
    }
}
