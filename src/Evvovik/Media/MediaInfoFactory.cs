using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using MediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;

using Evvovik.Api.Common.V1.Internal.Media;
using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Media
{
    /// <summary>
    /// Turns platform media models or summary containers into public API containers, choosing the
    /// concrete type from the container's runtime kind.
    /// </summary>
    internal class MediaInfoFactory
    {
        private readonly IMediaBaseModelToSummaryHelper _mediaBaseModelToSummaryHelper;
        private readonly IMediaManager _mediaManager;

        public MediaInfoFactory(IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, IMediaManager mediaManager)
        {
            _mediaBaseModelToSummaryHelper = mediaBaseModelToSummaryHelper;
            _mediaManager = mediaManager;
        }

        public IMediaContainer ToApi(IMediaBaseModel mediaBaseModel)
        {
            var container = _mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaBaseModel);
            return ToApi(mediaBaseModel, container);
        }

        /// <summary>
        /// Loads the full media model by the container's Guid, which the raster conversions need
        /// for their tree lookups.
        /// </summary>
        public IMediaContainer ToApi(MediaSummaryContainer.Types.IMediaSummaryContainer container) => ToApi(_mediaManager.GetMediaModel<IMediaBaseModel>(container.Info.Guid), container);

        private static IMediaContainer ToApi(IMediaBaseModel mediaBaseModel, MediaSummaryContainer.Types.IMediaSummaryContainer container)
        {
            switch (container)
            {
                case MediaSummaryContainer.Types.IRasterImageContainer rasterImageContainer:
                    {
                        // Computed and original images are checked before the general raster case
                        // so that each gets its own container type. Any other raster kind becomes
                        // a plain raster container.
                        switch (rasterImageContainer)
                        {
                            case MediaSummaryContainer.Types.IComputedRasterImageContainer containerComputedRasterImageContainer:
                                return containerComputedRasterImageContainer.ToApi(mediaBaseModel);

                            case MediaSummaryContainer.Types.IOriginalRasterImageContainer originalRasterImageContainer:
                                return originalRasterImageContainer.ToApi(mediaBaseModel);

                            default:
                                return new RasterImageContainer(
                                    rasterImageContainer.ToApiRasterImage(mediaBaseModel),
                                    rasterImageContainer.TryGetScanFromRasterImage(mediaBaseModel));

                        }
                    }

                default:
                    // Unrecognised container kinds are returned as an empty placeholder rather
                    // than rejected.
                    return new UnknownContainer();
            }
        }
    }
}
