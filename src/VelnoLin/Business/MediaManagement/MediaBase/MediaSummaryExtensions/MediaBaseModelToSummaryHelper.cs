/*
 * Resolves a media item's Guid to the single user-selectable summary container that represents it.
 * The gateway supplies the summary set, and the container builder turns it into a tree, then a
 * typed tree, then containers. Only the first typed root is used. If several selectable containers
 * exist, they are narrowed by Info.Guid and by the container interface that matches the item's own
 * summary type.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions
{
    /// <inheritdoc cref="IMediaBaseModelToSummaryHelper"/>
    public class MediaBaseModelToSummaryHelper : IMediaBaseModelToSummaryHelper
    {
        private readonly IMediaSummaryGateway _summaryGateway;
        private readonly IMediaSummaryContainerBuilder _containerBuilder;

        public MediaBaseModelToSummaryHelper(IMediaSummaryGateway summaryGateway, IMediaSummaryContainerBuilder containerBuilder)
        {
            _summaryGateway = summaryGateway;
            _containerBuilder = containerBuilder;
        }

        /// <inheritdoc cref="IMediaBaseModelToSummaryHelper"/>
        public IMediaSummaryContainer GetMediaContainerForRepresentative(IMediaBaseModel context)
        {
            // Delegates to the Guid overload, so both entry points share one lookup path.
            return GetMediaContainerForRepresentative(context.Guid);
        }

        /// <inheritdoc cref="IMediaBaseModelToSummaryHelper"/>
        public IMediaSummaryContainer GetMediaContainerForRepresentative(Guid mediaGuid)
        {
            var summarySet = _summaryGateway.GetSummarySet(mediaGuid);
        
            var rootSummaryNodes = _containerBuilder.BuildTree(summarySet);

            // Only the first typed tree is kept, and First throws if BuildTypedTree yields none.
            var typedSummaryTree = _containerBuilder.BuildTypedTree(Enumerable.AsEnumerable(rootSummaryNodes)).First();
            // Unselectable containers are dropped before any matching, so they never count toward
            // the single-result checks below.
            var containers = _containerBuilder.BuildContainer(typedSummaryTree).Where(mediaSummaryContainer => mediaSummaryContainer.IsSelectableByUser()).ToList();

            // A lone selectable container is returned even when its Info.Guid differs from
            // mediaGuid.
            if (containers.Count == 1)
                return containers.Single();

            var foundContainers = containers.Where(mediaSummaryContainer => mediaSummaryContainer.Info.Guid == mediaGuid);

            // Each check finds mediaGuid's node in the flattened tree (First throws if it is
            // absent) and keeps only containers of the matching interface. For example, a raster
            // summary with Guid matches [raster, volume] leaves only the raster container.
            if ((typedSummaryTree.Flatten().First(treeNode => treeNode.MediaSummary.Guid == mediaGuid).MediaSummary) is RasterImageMediaSummary)
                foundContainers = foundContainers.Where(mediaSummaryContainer => mediaSummaryContainer is IRasterImageContainer);

            if (typedSummaryTree.Flatten().First(treeNode => treeNode.MediaSummary.Guid == mediaGuid).MediaSummary is VolumeMediaSummary)
                foundContainers =
                    foundContainers.Where(mediaSummaryContainer => mediaSummaryContainer is IVolumeContainer);

            if (typedSummaryTree.Flatten().First(treeNode => treeNode.MediaSummary.Guid == mediaGuid).MediaSummary is SurfaceMediaSummary)
                foundContainers =
                    foundContainers.Where(mediaSummaryContainer => mediaSummaryContainer is ISurfaceContainer);

            if (typedSummaryTree.Flatten().First(treeNode => treeNode.MediaSummary.Guid == mediaGuid).MediaSummary is CadCamCaseMediaSummary)
                foundContainers = foundContainers.Where(mediaSummaryContainer => mediaSummaryContainer is ICadCamCaseContainer); ;

            var foundContainersList = foundContainers.ToList();
            if (foundContainersList.Count == 1)
                return foundContainersList[0];

            // Zero or several remaining candidates both give null.
            return null;
        }
    }
}
