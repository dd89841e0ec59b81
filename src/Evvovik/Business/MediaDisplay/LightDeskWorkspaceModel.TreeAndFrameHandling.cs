namespace Evvovik.Business.MediaDisplay
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
  using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
  using VelnoLin.Business.Model.Contracts.Events;
  using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
  using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
  using VelnoLin.Data.Dto;
  using VelnoLin.Data.Dto.Viewsets;
  using Size = System.Windows.Size;
  using VelnoLin.Infrastructure.Core.Exceptions;
  using VelnoLin.Tools;
  using VelnoLin.Tools.Exceptions;
  using VelnoLin.Tools.Extensions;
  using VelnoLin.Tools.Extensions.Events.Contracts;
  using VelnoLin.Tools.Extensions.Progress.Contracts;
  using VelnoLin.Tools.Types;
  using Evvovik.Business.MediaDisplay.Contracts;
  using Evvovik.MediaDisplay.Resources.Properties;
  using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
  using Evvovik.Sidexis.Business.Common.MediaWorkspace;
  using Evvovik.Sidexis.Business.Common.Tools;
  using VelnoLin.Business.MediaManagement.Contracts.Exceptions;

  /// <summary>
  /// Light desk media workspace model belonging to a doctor user.
  /// </summary>
  /// <remarks>
  /// The model is of actual type <see cref="LightDeskWorkspaceModel"/>.
  /// </remarks>
  public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
  {
    #region Patient tree handling and view computation

    /// <summary>
    /// Let the extreme node disappear if it doesn't contain at least one viewbox
    /// since this has to be TestView.viewset container which nobody cares about.
    /// </summary>
    private static void RemoveEmptyViewsetNodes(TreeNode<LightDeskMediaData> rootNode)
    {
      bool NodePredicate(TreeNode<LightDeskMediaData> treeNode)
      {
        // Only viewset nodes with no children at all match; a viewset node whose children were
        // removed in the same pass stays in place.
        return treeNode.Data.RepresentsViewset() && !treeNode.Children.Any();
      }

      RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>>() { rootNode }, NodePredicate);
    }

    private static IEnumerable<TreeNode<LightDeskMediaData>> RemoveTreeNodes(ICollection<TreeNode<LightDeskMediaData>> treeNodes, Predicate<TreeNode<LightDeskMediaData>> predicate)
    {
      var nodesToRemove = new Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>();

      foreach (var treeNode in treeNodes)
      {
        treeNode.Traverse<Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>, Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>>((node, input, output) =>
        {
          if (predicate(node))
          {
            // Dictionary.Add throws if the traversal reaches the same node twice, so each node may
            // match only once across all start nodes; the parent is kept because the node has to
            // be detached from it afterwards.
            nodesToRemove.Add(node, node.Parent);
          }
        }, nodesToRemove, nodesToRemove);
      }

      // Removal happens only after every traversal has finished, so no child collection changes
      // while it is still being walked.
      foreach (var nodeToRemove in nodesToRemove)
      {
        // A node without a parent is one of the start nodes, so it can only be taken out of the
        // passed collection itself.
        if (nodeToRemove.Value == null)
        {
          treeNodes.Remove(nodeToRemove.Key);
        }
        else
        {
          nodeToRemove.Value.Remove(nodeToRemove.Key);
        }
      }

      return treeNodes;
    }

    /// <summary>
    /// Update guids of generic media summaries (possibly representing studies or series) which do not have an associated media model available (not downloaded).
    /// </summary>
    /// <param name="viewsetContainer">Treenode representing the viewset container.</param>
    /// <param name="expandedViewset">Expanded viewset.</param>
    /// <param name="leaves">Leaves of the given viewset.</param>
    /// <param name="outdatedTreeNodes">Leaves which do not have a correspondence to a local media/media summary.</param>
    /// <returns>Dictionary of media summaries to associated leaf.</returns>
    private static IDictionary<int, int> GetUpdateTranspositions(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, out IList<TreeNode<LightDeskMediaData>> outdatedTreeNodes)
    {
      outdatedTreeNodes = new List<TreeNode<LightDeskMediaData>>();

      object viewsetAsObject;

      // If a viewset is available (containing view boxes) use it to identify missing objects.
      IDictionary<int, Guid> orderPositionBasedGuidToSearch;
      if (viewsetContainer.Data.AdditionalData.TryGetValue(KeyAdditionalDataViewset, out viewsetAsObject))
      {
        // Empty slots and view boxes without an image Guid are skipped; ToDictionary throws if two
        // view boxes share an order position.
        orderPositionBasedGuidToSearch = ((ViewsetDto)viewsetAsObject).ViewBoxes.Where(viewBox => viewBox != null && Guid.Empty != viewBox.AssociatedImageGuid).ToDictionary(viewBox => viewBox.OrderPosition, viewBox => viewBox.AssociatedImageGuid);
      }
      else
      {
        // if it is not available use the leaves themselves to identify missing objects, i.e., all leaves with a media model available are taken as reference. In both situations, all leaves which are not represented by a media summary are treated as sth., missing.
        orderPositionBasedGuidToSearch = leaves.Where(leaf => leaf.Value.Data?.Model != null).ToDictionary(leaf => leaf.Key, leaf => leaf.Value.Data.Model.Guid);
      }

      var orderPositionTranspositions = new Dictionary<int, int>();
      foreach (var orderPositionBasedGuid in orderPositionBasedGuidToSearch)
      {
        // Find media summaries where the currently examined view box refers to.
        var mediaSummariesAssociatedToViewBox = expandedViewset.Media.Where(item => item.Value.Info.Guid == orderPositionBasedGuid.Value).ToList();

        if (mediaSummariesAssociatedToViewBox.Any())
        {
          // Take the first from the list (but check if there are more than one)
          var firstMediaSummary = mediaSummariesAssociatedToViewBox[0];
          // A Guid appearing at two positions would make the transposition ambiguous, so it is
          // rejected instead of picking one.
          if (mediaSummariesAssociatedToViewBox.Count > 1)
          {
            throw new FenterixInvalidDataException($"The viewset with id {expandedViewset.ScanModel.Id} contains the media summary data with id {firstMediaSummary.Value.Info.Guid} more than once.");
          }

          // If the media summary with the Guid to lookup is already present at the expected view position then no change has to be applied.
          orderPositionTranspositions.Add(orderPositionBasedGuid.Key, (firstMediaSummary.Key == orderPositionBasedGuid.Key) ? orderPositionBasedGuid.Key : firstMediaSummary.Key);
        }
        else
        {
          // A Guid with no local summary marks every leaf whose model carries that Guid as
          // outdated, including several leaves that share it.
          outdatedTreeNodes.AddRange(leaves.Values.Where(leaf => leaf.Data.Model?.Guid == orderPositionBasedGuid.Value));
        }
      }

      return orderPositionTranspositions;
    }

    #endregion

    #region Frame handling

    /// <summary>
    /// Adds the given frames to the workspace.
    /// </summary>
    /// <param name="copiedFrames">Frames to be added.</param>
    /// <param name="enforceLayout">Specifies whether the layout has to be enforced.</param>
    /// <returns>
    /// The frame models which were added during the operation.
    /// </returns>
    private IEnumerable<IMediaFrameModel> AddCopiedFrames(ICollection<IMediaFrameModel> copiedFrames, bool enforceLayout)
    {
      // Create tree for nested study - series - image model support.
      var frameTreeNodes = copiedFrames.Select(frame => new TreeNode<LightDeskMediaData> { Data = new LightDeskMediaData { Frame = frame, Model = frame.MediaRoot } }).ToList();
      // Several frames may come from the same media root; Distinct keeps each model to one pre-add
      // notice and one lock.
      var medias = copiedFrames.Select(frame => frame.MediaRoot).Distinct().ToList();

      // Notify instance environment that the given models are about to be added.
      var mediaWorkspaceInstanceExternalDependency = InstanceExternalDependency;
      // The dependency is read once into a local so that PreAdd and PostAdd go to the same
      // instance.
      mediaWorkspaceInstanceExternalDependency?.PreAdd(medias);

      // Locking happens before any frame is added; if it fails nothing is added and PostAdd is
      // never sent.
      if (!TryLockMedia(medias, false))
      {
        throw new FenterixLockMediaException($"Could not lock media models {string.Join(", ", medias)}");
      }

      var addedFrames = PerformAddFrames(frameTreeNodes, copiedFrames, new Point(), false, false, enforceLayout);

      // Check if acquisition of at least one added media was interrupted and throw correct exception. 
      MediaCheck.CheckAcquisitionWasInterrupted(medias);

      //Notify instance environment that the given models were added.
      if (mediaWorkspaceInstanceExternalDependency != null)
      {
        mediaWorkspaceInstanceExternalDependency.PostAdd(addedFrames);
      }

      return addedFrames;
    }

    /// <summary>
    /// Applies the layout/arrangement for all frames within the workspace.
    /// </summary>
    /// <param name="workspaceSize">Size of the workspace.</param>
    private void ApplyLayout(Size workspaceSize)
    {
      var frameList = MediaFrames.ToList();
      // Copies of the frame, placeholder and constraint sequences are passed, and the size fix-up
      // below then works on the same frame list the template arranged.
      ProtectedLayoutTemplate.Layout(frameList, ProtectedPlaceholders.ToList(), LayoutConstraints.ToList(), workspaceSize);

      FixIncorrectLayoutSizes(frameList);
      // A layout requested again while one was running is turned back into Requested so it runs
      // once more; every other state is left as it is.
      UpdateLayoutState(state => LayoutState.InProgress == state ? LayoutState.Completed : LayoutState.InProgressAndRequestedAgain == state ? LayoutState.Requested : state);
    }

    private ICollection<IMediaFrameModel> CopyFrames(ICollection<IMediaFrameModel> framesToAdd)
    {
      var copiedFrames = new List<IMediaFrameModel>(framesToAdd.Count);
      foreach (var frameCopy in framesToAdd.Select(frame => MediaFrameFactory.Copy(frame)))
      {
        // Remove all annotations not belonging to the user and add default annotations to detect creation source for modified images
        frameCopy.Annotations.Where(annotation => !annotation.IsUserDefinedAnnotation()).ForEach(annotation => frameCopy.RemoveAnnotation(annotation));
        // Default annotations are added only after the foreign ones are gone, so the fresh
        // defaults are not caught by the removal filter.
        MediaFrameFactory.AddDefaultAnnotations(frameCopy);
        if (frameCopy is IMediaFrameVolProjection mediaFrameVolProjection)
        {
          // Volume projection copies start without a custom view transformation.
          mediaFrameVolProjection.CustomVolumeViewTransformation = null;
        }

        copiedFrames.Add(frameCopy);
      }

      return copiedFrames;
    }

    /// <summary>
    /// Creates different kinds of frames according to given model's media type of different attributes.
    /// </summary>
    /// <param name="models">Models for which frames have to be created.</param>
    /// <returns>Corresponding, just created frames.</returns>
    private List<IMediaFrameModel> CreateFrames(ICollection<IMediaBaseModel> models)
    {
      using (var progressSequence = ProgressSequenceFactory())
      {
        int index = 0;
        var list = new List<IMediaFrameModel>();
        // The progress total is the model count, and index goes up before each frame is built, so
        // the display runs from 1 / n to n / n.
        progressSequence.PublishStart(Resources.ProgressLoadingMedia, 0f, 0f, models.Count);

        foreach(var model in models)
        {
          try
          {
            progressSequence.LongDescription = $"{Resources.ProgressLoadingMedia} {++index} / {models.Count} : {model.Name ?? model.Guid.ToString()}";
            progressSequence.PublishProgress(index);

            list.Add(MediaFrameFactory.CreateFrame(model));
          }
          catch (FenterixBaseException exception)
          {
            Logger.Error($"Couldn't construct media frame for media with Guid={model.Guid}.", exception);
            // Name and category may be null, in which case they format as empty text in the
            // message.
            EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(String.Format(CultureInfo.InvariantCulture, Resources.ErrDisplayingMedia, model.Name, model.MediaDescriptor?.Category, exception.Message), null));
          }
        }

        return list;
      }
    }

    #endregion
  }
}
