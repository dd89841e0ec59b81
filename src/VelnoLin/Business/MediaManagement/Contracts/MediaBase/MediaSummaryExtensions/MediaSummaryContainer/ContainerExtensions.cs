/*
 * Decides how media summary containers are offered to the user and builds them from summaries.
 * IsSelectableByUser tests the container's type in a fixed order and the first match decides, so a
 * container implementing several of these interfaces takes the earliest rule. BuildContainer turns
 * summaries into typed trees, expands each tree into containers through the builder and can drop
 * those that are not selectable; GetLoadCapabilityInfo reports whether the context tree is
 * supported by the runtime and whether all contained summaries have a registered media type.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    public static class ContainerExtensions
    {
        public static bool IsSelectableByUser(
            this IMediaSummaryContainer mediaSummaryContainer)
        {
            if (mediaSummaryContainer is IExtensionContainer extensionContainer)
            {
                return extensionContainer.Info.MediaDescriptor.IsDisplayable;
            }

            if (mediaSummaryContainer is IVolumeWithSurfaceContainer)
            {
                return true;
            }

            // Searches the whole context tree, so a volume summary anywhere in it makes the
            // surface unselectable.
            if (mediaSummaryContainer is ISurfaceContainer surface)
            {
                // surfaces that are children of a volume, are not selectable
                return !surface.ContainerContext.ContextRoot
                    .Find<TypedMediaSummary, VolumeMediaSummary>().Any();
            }

            if (mediaSummaryContainer is ICadCamCaseContainer)
            {
                return true;
            }

            // A volume is selectable only when no surface container sits in the same container
            // context.
            if (mediaSummaryContainer is IVolumeContainer)
            {
                return !mediaSummaryContainer.ContainerContext.Container
                    .OfType<ISurfaceContainer>().Any();
            }

            // With no projection container in the context, All returns true and the raster image
            // is selectable; one sharing its guid makes it unselectable.
            if (!(mediaSummaryContainer is IProjectionContainer) && mediaSummaryContainer is IRasterImageContainer)
            {
                return mediaSummaryContainer.ContainerContext.Container.OfType<IProjectionContainer>()
                    .All(projectionContainer =>
                        projectionContainer.Info.Guid != mediaSummaryContainer.Info.Guid);
            }

            // Containers matching none of the types above fall back to their descriptor's flag.
            return mediaSummaryContainer.Info.MediaDescriptor.IsDisplayable;
        }

        public static bool IsVisibleByDeletionState(
            this IMediaSummaryContainer mediaSummaryContainer,
            bool showDeleted)
        {
            // && binds before ||: showDeleted true shows everything, otherwise the container must
            // be neither deleted nor hidden.
            return showDeleted || !mediaSummaryContainer.Info.IsDeleted && !mediaSummaryContainer.Info.IsHidden;
        }

        /// <param name="mediaSummaryContainerBuilder">The media summary container builder.</param>
        /// <param name="summaries">The summaries.</param>
        /// <param name="onlySelectables">if set to <c>true</c> removes non-selectable items from result</param>
        public static IEnumerable<IMediaSummaryContainer> BuildContainer(
            this IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IMediaSummarySet summaries,
            bool onlySelectables = false)
        {
            // ToList runs the builder once per call instead of on each enumeration of the result.
            return mediaSummaryContainerBuilder.BuildTypedTree(summaries)
                .SelectMany(mediaSummaryContainerBuilder.BuildContainer)
                .Where(mediaSummaryContainer => !onlySelectables ||
                                                mediaSummaryContainer.IsSelectableByUser()).ToList();
        }

        public static IEnumerable<IMediaSummaryContainer> BuildContainer(
            this IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            IReadOnlyCollection<IMediaSummary> summaries,
            bool onlySelectables = false)
        {
            return mediaSummaryContainerBuilder.BuildTypedTree(summaries)
                .SelectMany(mediaSummaryContainerBuilder.BuildContainer)
                .Where(mediaSummaryContainer => !onlySelectables ||
                                                mediaSummaryContainer.IsSelectableByUser())
                .ToList();
        }

        public static MediaLoadableInfo GetLoadCapabilityInfo(
            this IMediaSummaryContainer mediaSummaryContainer)
        {
            // Checks every node of the context root tree, not only the summaries this container
            // holds.
            var surface = mediaSummaryContainer.ContainerContext.ContextRoot.Flatten()
                .All(treeNode => treeNode.MediaSummary.IsSupportedByRuntime);

            var mediaSummaries = mediaSummaryContainer.GetContainingSummaries();

            var result = true;

            // An empty summary list leaves result true.
            foreach (var s in mediaSummaries)
            {
                result = result && s.IsMediaTypeRegistered;
            }

            return new MediaLoadableInfo(surface, result);
        }
    }
}
