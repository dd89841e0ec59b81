using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Sidexis.Business.Common.MediaSummaryContainer
{
    /// <summary>
    /// This class offers extension methods for repetivite behavior.
    /// Should be included in the Business.Api in the future.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Tries to get a single volume from the given media belonging to a media summary.
        /// This allows an arbitrary set of volumes or projections of a single volume.
        /// But only if all projections belong to a common volumen.
        /// If exactly one volume occurs in the given list, that volume is returned, even if all projections belong to another volume.
        /// </summary>
        /// <param name="media">The media to analyze.</param>
        /// <returns>A volume fetch result</returns>
        public static VolumeFetchResult TryGetSingleVolumeFromMedia(this IEnumerable<IMediaBaseModel> media)
        {
            // The input is materialized once because it is enumerated several times below; a lazy
            // sequence would otherwise be re-evaluated for each check.
            var list = media.ToList();

            // Check boundaries - only volumes and projections are supported
            if (!list.All(it => it is IVolumeModel || it is IRasterImageModel))
            {
                // An empty list passes this check, since All is true on no elements, and is only
                // rejected later when neither a volume nor a projection volume is found.
                return VolumeFetchResult.Error("In the given set of media, only volumes or raster images are allowed.");
            }

            // If there is a volume in the list, there may be at most one
            if (list.OfType<IVolumeModel>().Count() > 1)
            {
                return VolumeFetchResult.Error("In the given set of media, a maximum of 1 volume is allowed.");
            }

            // SingleOrDefault cannot throw here because the count was limited to at most one
            // above; it yields null when the list holds no volume.
            var volume = list.OfType<IVolumeModel>().SingleOrDefault();

            // Check projections
            IVolumeModel projectionsVolume = null;

            // Raster images whose parent is a surface are dropped before the projection checks, so
            // they neither fail the "not a projection" test nor count toward the parent volume.
            var projectionMedia = FilterFacescanProjections(list.OfType<IRasterImageModel>()).ToList();
            if (projectionMedia.Count > 0)
            {
                // A raster image whose parent node is not a volume maps to null here, which the
                // next check turns into an error.
                var projectionParentVolumes = projectionMedia.Select(it => it.ParentNode as IVolumeModel).ToList();

                // There must not be any none volume projection mediass
                if (projectionParentVolumes.Any(it => it == null))
                {
                    return VolumeFetchResult.Error("In the given set of media, there is at least 1 raster image that is not a projection.");
                }

                // The projections must belong to a single volume
                var distinctProjectionsVolume = projectionParentVolumes.Distinct().ToList();
                // Distinct compares volume references by default equality, so two projections of
                // the same volume instance collapse into one entry.
                if (distinctProjectionsVolume.Count() > 1)
                {
                    return VolumeFetchResult.Error("In the given set of media, not all projections belong to the same volume.");
                }
                // Single is safe: the list is non-empty because projectionMedia had at least one
                // element, and the check above limited it to one.
                projectionsVolume = distinctProjectionsVolume.Single();
            }

            // There is a volume in the set
            if (volume != null)
            {
                // There are projections, but they belong to another volume
                if (projectionsVolume != null && volume != projectionsVolume)
                {
                    // Reference comparison: a volume plus projections of a different volume, for
                    // example volume A with projections of B, is rejected rather than returning
                    // either one.
                    return VolumeFetchResult.Error("In the given set of media, there are projections and a volume, but some or all projections are related to another volume.");
                }

                // Only the volume (and well, maybe projections of this volume) are in the list.
                return VolumeFetchResult.Success(volume);
            }
            else
            {
                // There is no projection and no projection on any volume - empty list
                if (projectionsVolume == null)
                {
                    // Reached for an empty list, or when every raster image was a surface
                    // projection and filtered out.
                    return VolumeFetchResult.Error("In the given set of media, there no volume or projections were found.");
                }
                else
                {
                    // There are only projections on a volume - the volume is returned
                    return VolumeFetchResult.Success(projectionsVolume);
                }
            }
        }

        /// <summary>
        /// Checks whether a media summary contains a single suitable volume, which is not in an invalid nested structure.
        /// </summary>
        /// <param name="mediaSummaryContainers">The media summary to analyse.</param>
        /// <param name="additionalCheckForSuitability">An optional function to check the volume additionally</param>
        /// <returns>True if a suitable volume was found, false if not.</returns>
        public static bool ContainsSingleSuitableVolumeContainer(this IEnumerable<IMediaSummaryContainer> mediaSummaryContainers, Func<IVolumeContainer, bool> additionalCheckForSuitability = null)
        {
            // Materialized once because the helpers below each enumerate the containers again.
            var containerList = mediaSummaryContainers.ToList();

            if (ContainsUnsupportedContainers(containerList))
            {
                return false;
            }

            var volumeContainers = GetVolumeContainers(containerList);
            // Projections whose parent is a volume with surface are ignored, so only parents of
            // plain projections are collected, each once.
            var volumeWithoutSurfaceList = GetDistinctVolumesbyTheirProjectionChildren(containerList);

            // Get first of last, because we want to check, whether there are multiples
            var volumeContainerOrDefault = volumeContainers.FirstOrDefault();
            var volumeWithoutSurfaceOrDefault = volumeWithoutSurfaceList.FirstOrDefault();

            // There must a single volume without a surface (probably the root volume)
            if (volumeContainers.Count > 1)
            {
                return false;
            }

            // There may be no more than one parent volume belonging to the volume containers
            if (volumeWithoutSurfaceList.Count > 1)
            {
                return false;
            }

            // Now there is a single volume container and exaclty one projection with a parent
            IVolumeContainer volumeContainer = null;
            if (volumeContainerOrDefault != null)
            {
                // A lone volume container with no plain projections is accepted as is.
                if (volumeWithoutSurfaceOrDefault == null)
                {
                    volumeContainer = volumeContainerOrDefault;
                }
                else if (volumeContainerOrDefault == volumeWithoutSurfaceOrDefault)
                {
                    volumeContainer = volumeContainerOrDefault;
                }
            }
            else
            {
                // No volumeContainer found -> use the volume of the projection, maybe its the root volume
                if (volumeWithoutSurfaceOrDefault != null)
                {
                    // Only projections were selected, so their common parent stands in as the
                    // volume.
                    volumeContainer = volumeWithoutSurfaceOrDefault;
                }
            }

            if (volumeContainer == null)
            {
                return false;
            }

            // Without a callback, any single volume found counts as suitable.
            if (additionalCheckForSuitability == null)
            {
                return true;
            }

            // Additional checking; for example max slice count
            return additionalCheckForSuitability(volumeContainer);
        }

        private static List<IVolumeContainer> GetDistinctVolumesbyTheirProjectionChildren(List<IMediaSummaryContainer> containerList)
        {
            return containerList.OfType<IProjectionContainer>().Where(p => !(p.ParentLink is IVolumeWithSurfaceContainer)).Select(p => p.ParentLink).Distinct().ToList();
        }

        private static List<IVolumeContainer> GetVolumeContainers(List<IMediaSummaryContainer> containerList)
        {
            return containerList.OfType<IVolumeContainer>().ToList();
        }

        private static bool ContainsUnsupportedContainers(List<IMediaSummaryContainer> containers)
        {
            // An empty list is not unsupported, since All is true on no elements; it is rejected
            // later because no volume is found.
            return !containers.All(c => c is IVolumeContainer || c is IProjectionContainer);
        }

        private static IEnumerable<IRasterImageModel> FilterFacescanProjections(this IEnumerable<IRasterImageModel> media)
        {
            // The result is a list, so the caller's ToList makes one more copy.
            return media.Where(it => !(it.ParentNode is ISurfaceModel)).ToList();
        }

        /// <summary>
        /// Helper class to return multiple parameters in TryGetSingleVolumeFromMedia method.
        /// </summary>
        public class VolumeFetchResult
        {
            /// <summary>
            /// Private so instances come only from Success or Error, keeping Succeeded consistent
            /// with which of FoundVolume or ErrorMessage is set.
            /// </summary>
            private VolumeFetchResult()
            {}

            /// <summary>
            /// Builds a success result.
            /// </summary>
            /// <param name="foundFolume">The found found volume.</param>
            /// <returns>A successful instance.</returns>
            internal static VolumeFetchResult Success(IVolumeModel foundFolume)
            {
                return new VolumeFetchResult
                {
                    FoundVolume = foundFolume,
                    Succeeded = true
                };
            }

            /// <summary>
            /// Builds an error result
            /// </summary>
            /// <param name="errorMessage">The error message.</param>
            /// <returns>An error instance.</returns>
            internal static VolumeFetchResult Error(string errorMessage)
            {
                return new VolumeFetchResult
                {
                    ErrorMessage = errorMessage,
                    Succeeded = false
                };
            }

            /// <summary>
            /// True, if the volumes were fetched successfully, false if not.
            /// </summary>
            public bool Succeeded { get; private set; }

            /// <summary>
            /// The volume which was found.
            /// </summary>
            public IVolumeModel FoundVolume { get; private set; }

            /// <summary>
            /// If Succeeded is false, contains the reason to fail with the fetch.
            /// </summary>
            public string ErrorMessage { get; private set; }
        }
    }
}
