/*
 * Converts API-side media enums to their VelnoLin tools counterparts and turns media-summary
 * containers from the media management contracts into API container objects. The enum conversions
 * map each member to the member of the same name and throw ArgumentOutOfRangeException for any
 * value without a case. Raster conversions also need the IMediaBaseModel whose node tree holds the
 * image and scan, and they look nodes up by Guid with Single, so a missing or repeated Guid
 * throws. Original and computed raster containers point at each other through Lazy values, and
 * pixel data is read only when the raster image delegate runs.
 */
using System;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;

using Evvovik.Api.Common.V2.Media;

using MediaCategory = VelnoLin.Tools.Extensions.Media.MediaCategory;
using MediaClassification = VelnoLin.Tools.Extensions.Media.MediaClassification;
using MediaSummaryExtensions = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    internal static class Extensions
    {
        /// <summary>
        /// Each case returns the target member with the same name. A value with no case, such as an
        /// integer cast to the enum or a member added to the API enum without a case here, falls
        /// through to the exception.
        /// </summary>
        public static MediaClassification ToFenterix(this Common.V2.Media.MediaClassification mediaClassification)
        {
            switch (mediaClassification)
            {
                case Common.V2.Media.MediaClassification.Void:
                    return MediaClassification.Void;
                case Common.V2.Media.MediaClassification.ExtraoralXRay:
                    return MediaClassification.ExtraoralXRay;
                case Common.V2.Media.MediaClassification.ExtraoralXRayOPG:
                    return MediaClassification.ExtraoralXRayOPG;
                case Common.V2.Media.MediaClassification.ExtraoralXRayCeph:
                    return MediaClassification.ExtraoralXRayCeph;
                case Common.V2.Media.MediaClassification.ExtraoralXRayCephLateral:
                    return MediaClassification.ExtraoralXRayCephLateral;
                case Common.V2.Media.MediaClassification.ExtraoralXRayCephAP:
                    return MediaClassification.ExtraoralXRayCephAP;
                case Common.V2.Media.MediaClassification.ExtraoralXRayCephPA:
                    return MediaClassification.ExtraoralXRayCephPA;
                case Common.V2.Media.MediaClassification.ExtraoralXRayTransversal:
                    return MediaClassification.ExtraoralXRayTransversal;
                case Common.V2.Media.MediaClassification.ExtraoralXRayLongitudinal:
                    return MediaClassification.ExtraoralXRayLongitudinal;
                case Common.V2.Media.MediaClassification.ExtraoralXRayAxial:
                    return MediaClassification.ExtraoralXRayAxial;
                case Common.V2.Media.MediaClassification.ExtraoralXRayCoronal:
                    return MediaClassification.ExtraoralXRayCoronal;
                case Common.V2.Media.MediaClassification.ExtraoralXRaySagittal:
                    return MediaClassification.ExtraoralXRaySagittal;
                case Common.V2.Media.MediaClassification.ExtraoralXRayBitewing:
                    return MediaClassification.ExtraoralXRayBitewing;
                case Common.V2.Media.MediaClassification.ExtraoralXRayTMJ:
                    return MediaClassification.ExtraoralXRayTMJ;
                case Common.V2.Media.MediaClassification.ExtraoralXRaySinus:
                    return MediaClassification.ExtraoralXRaySinus;
                case Common.V2.Media.MediaClassification.ExtraoralXRayVolume:
                    return MediaClassification.ExtraoralXRayVolume;
                case Common.V2.Media.MediaClassification.ExtraoralMRVolume:
                    return MediaClassification.ExtraoralMRVolume;
                case Common.V2.Media.MediaClassification.ExtraoralPhoto:
                    return MediaClassification.ExtraoralPhoto;
                case Common.V2.Media.MediaClassification.ExtraoralPhotoStatus:
                    return MediaClassification.ExtraoralPhotoStatus;
                case Common.V2.Media.MediaClassification.ExtraoralVideo:
                    return MediaClassification.ExtraoralVideo;
                case Common.V2.Media.MediaClassification.IntraoralXRay:
                    return MediaClassification.IntraoralXRay;
                case Common.V2.Media.MediaClassification.IntraoralXRayStatus:
                    return MediaClassification.IntraoralXRayStatus;
                case Common.V2.Media.MediaClassification.IntraoralXRayBitewing:
                    return MediaClassification.IntraoralXRayBitewing;
                case Common.V2.Media.MediaClassification.IntraoralXRayEndoSequence:
                    return MediaClassification.IntraoralXRayEndoSequence;
                case Common.V2.Media.MediaClassification.IntraoralPhoto:
                    return MediaClassification.IntraoralPhoto;
                case Common.V2.Media.MediaClassification.IntraoralPhotoStatus:
                    return MediaClassification.IntraoralPhotoStatus;
                case Common.V2.Media.MediaClassification.IntraoralVideo:
                    return MediaClassification.IntraoralVideo;
                case Common.V2.Media.MediaClassification.Photo:
                    return MediaClassification.Photo;
                case Common.V2.Media.MediaClassification.AcceptanceTest:
                    return MediaClassification.AcceptanceTest;
                case Common.V2.Media.MediaClassification.ConstancyTest:
                    return MediaClassification.ConstancyTest;
                case Common.V2.Media.MediaClassification.Service:
                    return MediaClassification.Service;
                case Common.V2.Media.MediaClassification.Planning:
                    return MediaClassification.Planning;
            }
            // Reached only when no case returned. The message carries the unmatched value so a bad
            // input can be traced.
            throw new ArgumentOutOfRangeException(nameof(mediaClassification), $"Unknown {nameof(MediaClassification)} value: {mediaClassification}");
        }

        /// <summary>
        /// Maps categories by the same name-for-name rule as the classification conversion. Any
        /// unmatched value throws, here without a custom message.
        /// </summary>
        public static MediaCategory ToFenterix(this Common.V2.Media.MediaCategory mediaCategory)
        {
            switch (mediaCategory)
            {
                case Common.V2.Media.MediaCategory.RasterImage:
                    return MediaCategory.RasterImage;
                case Common.V2.Media.MediaCategory.VectorImage:
                    return MediaCategory.VectorImage;
                case Common.V2.Media.MediaCategory.Scan:
                    return MediaCategory.Scan;
                case Common.V2.Media.MediaCategory.Volume:
                    return MediaCategory.Volume;
                case Common.V2.Media.MediaCategory.VolumeSequence:
                    return MediaCategory.VolumeSequence;
                case Common.V2.Media.MediaCategory.Extension:
                    return MediaCategory.Extension;
                case Common.V2.Media.MediaCategory.Mesh:
                    return MediaCategory.Mesh;
                case Common.V2.Media.MediaCategory.TextureSequence:
                    return MediaCategory.TextureSequence;
                case Common.V2.Media.MediaCategory.Report:
                    return MediaCategory.Report;
                case Common.V2.Media.MediaCategory.VideoSequence:
                    return MediaCategory.VideoSequence;
                case Common.V2.Media.MediaCategory.Audio:
                    return MediaCategory.Audio;
                case Common.V2.Media.MediaCategory.Protocol:
                    return MediaCategory.Protocol;
                case Common.V2.Media.MediaCategory.Documentation:
                    return MediaCategory.Documentation;
                case Common.V2.Media.MediaCategory.Blob:
                    return MediaCategory.Blob;
                case Common.V2.Media.MediaCategory.Surface:
                    return MediaCategory.Surface;
            }

            throw new ArgumentOutOfRangeException(nameof(mediaCategory));
        }

        /// <summary>
        /// The raster summary and the optional scan are built now, so a missing image node in the
        /// model throws at once. The projections are wrapped in a Lazy, so each computed projection
        /// is converted only when the value is first read, and the list is built once. Each
        /// computed container in turn holds only a Lazy link back to its original, so the mutual
        /// references never recurse while the objects are being constructed.
        /// </summary>
        public static IOriginalRasterImageContainer ToApi(
            this MediaSummaryExtensions.MediaSummaryContainer.Types.IOriginalRasterImageContainer originalRasterImageContainer,
            VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel)
        {
            return new OriginalRasterImageContainer(
                ToApiRasterImage(originalRasterImageContainer, mediaBaseModel),
                TryGetScanFromRasterImage(originalRasterImageContainer, mediaBaseModel),
                new Lazy<System.Collections.Generic.IReadOnlyCollection<IComputedRasterImageContainer>>(
                    () => originalRasterImageContainer
                        .Projections
                        .Select(it => it.ToApi(mediaBaseModel))
                        .ToList()));
        }

        /// <summary>
        /// Needs no media base model, because an extension summary carries no pixel or scan data.
        /// The patient Guid of the summary and of the anchor is unwrapped with Value or an explicit
        /// cast, so both must carry one. A null anchor yields a null anchor summary rather than an
        /// exception.
        /// </summary>
        public static IExtensionContainer ToApi(
            this MediaSummaryExtensions.MediaSummaryContainer.Types.IExtensionContainer fenterixExtensionContainer)
        {
            var fenterixMediaSummary = fenterixExtensionContainer.MediaSummary;
            return new ExtensionContainer(
                new ExtensionMediaSummary(
                    fenterixMediaSummary.Guid,
                    fenterixMediaSummary.Name,
                    fenterixMediaSummary.IsInitial,
                    fenterixMediaSummary.CreationTimeStamp,
                    fenterixMediaSummary.MediaDescriptor.LogicalName,
                    fenterixMediaSummary.AnatomicRegionLight,
                    fenterixMediaSummary.PatientGuid.Value),
                fenterixExtensionContainer.Anchor == null
                    ? null
                    : new MediaSummary(
                        fenterixExtensionContainer.Anchor.Guid,
                        fenterixExtensionContainer.Anchor.Name,
                        fenterixExtensionContainer.Anchor.IsInitial,
                        fenterixExtensionContainer.Anchor.CreationTimeStamp,
                        fenterixExtensionContainer.Anchor.MediaDescriptor.LogicalName,
                        fenterixExtensionContainer.Anchor.AnatomicRegionLight,
                        (Guid)fenterixExtensionContainer.Anchor.PatientGuid));
        }

        /// <summary>
        /// The link back to the original raster image is deferred: OriginalRasterImage is read and
        /// converted with the same model only when the Lazy value is first used.
        /// </summary>
        public static IComputedRasterImageContainer ToApi(
            this MediaSummaryExtensions.MediaSummaryContainer.Types.IComputedRasterImageContainer
                computedRasterImageContainer,
            VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel)
        {
            return new ComputedRasterImageContainer(
                ToApiRasterImage(computedRasterImageContainer, mediaBaseModel),
                TryGetScanFromRasterImage(computedRasterImageContainer, mediaBaseModel),
                new System.Lazy<IOriginalRasterImageContainer>(() =>
                    computedRasterImageContainer.OriginalRasterImage.ToApi(mediaBaseModel)));
        }

        /// <summary>
        /// Returns null when the container has no scan. Otherwise it finds the scan's node in the
        /// model tree, throwing if the node is absent or appears more than once. It then passes
        /// that node's order Guid, or null when the node has no order.
        /// </summary>
        public static IScanMediaSummary TryGetScanFromRasterImage(
            this MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImageContainer,
            VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel)
        {
            var scan = rasterImageContainer.TryGetScan();
            if (scan == null) return null;
            // MeAndDescendants walks the whole tree from the root, so a scan anywhere below the
            // root is found, not just a direct child.
            var order = mediaBaseModel.RootNode.MeAndDescendants().Single(it => it.Guid == scan.Guid).Order;
            return new ScanMediaSummary(scan.Guid, scan.Name, scan.IsInitial, scan.CreationTimeStamp,
                scan.MediaDescriptor.LogicalName, scan.AnatomicRegionLight,
                scan.PatientGuid.Value, order?.Guid);
        }

        public static RasterImageMediaSummary ToApiRasterImage(
            this MediaSummaryExtensions.MediaSummaryContainer.Types.IRasterImageContainer rasterImage,
            VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel)
        {
            // The matching raster image model is resolved here, outside the delegate, so a missing
            // or duplicate node fails during conversion rather than on later pixel access.
            var mediaBaseModelRasterImage = mediaBaseModel.RootNode.MeAndDescendants().OfType<VelnoLin.Business.MediaManagement.Contracts.MediaBase.IRasterImageModel>().Single(it => it.Guid == rasterImage.RasterImage.Guid);

            return new RasterImageMediaSummary(
                rasterImage.RasterImage.Guid,
                rasterImage.RasterImage.Name,
                rasterImage.RasterImage.IsInitial,
                rasterImage.RasterImage.CreationTimeStamp,
                rasterImage.RasterImage.MediaDescriptor.LogicalName,
                rasterImage.RasterImage.AnatomicRegionLight,
                rasterImage.RasterImage.PatientGuid.Value,
                () =>
                {
                    // Runs each time the delegate is invoked. The default source instance is
                    // fetched again on every call and is not cached in this code.
                    var rasterImageBase = mediaBaseModelRasterImage.GetDefaultSourceInstance().RasterImage;

                    // Position checks and pixel-index lookups forward straight to the base image.
                    // Every pixel read wraps the base pixel's color format and data in a new API
                    // Pixel. The header fields and the pixel sizes are copied once per delegate
                    // call, and PixelSizeX and PixelSizeY must both be set because Value is read
                    // on them.
                    return new RasterImage(
                        (x, y) => rasterImageBase.IsValidPosition(x, y),
                        (x, y) => rasterImageBase.GetPixelIndex(x, y),
                        (x, y) =>
                        {
                            var basePixel = rasterImageBase.GetPixel(x, y);
                            return new Pixel(basePixel.ColorFormat, basePixel.PixelData);
                        },
                        new RasterImageHeader(
                            rasterImageBase.Header.PixelWidth,
                            rasterImageBase.Header.PixelHeight,
                            rasterImageBase.Header.Format,
                            rasterImageBase.Header.Stride,
                            rasterImageBase.Header.PhysicalPixelSizeX,
                            rasterImageBase.Header.PhysicalPixelSizeY),
                        rasterImageBase.PixelData,
                        rasterImageBase.PixelSizeX.Value,
                        rasterImageBase.PixelSizeY.Value);
                });
        }
    }
}
