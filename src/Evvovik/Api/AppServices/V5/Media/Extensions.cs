/*
 * Converts media and acquisition data between the V5 API types and the VelnoLin domain types, in
 * both directions. ToAppServiceDto overloads build API objects from domain data, and ToFenterix
 * overloads build domain objects from API data. The MapValuesTo overloads each copy one part of an
 * API acquisition description onto a shared AcquisitionInfoS42 target, so a caller can apply
 * several of them to the same object; each one overwrites only its own fields. Enum conversions
 * pair values by name and throw ArgumentOutOfRangeException for any value they do not list, while
 * the nullable and reference conversions pass null through. Building a media DTO calls the finding
 * data service, so each converted media item costs one findings lookup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V5.Helper;

// Type aliases
using ApiAlignment2D = Evvovik.Api.AppServices.V5.Types.Media.Alignment2D;

using DomainAcquisitionInfoS42 = VelnoLin.Business.MediaManagement.Contracts.Acquisition.AcquisitionInfoS42;
using DomainAlignment2D = VelnoLin.Tools.Types.Alignment2D;

using ApiAutoCorrAcquisitionInfo = Evvovik.Api.AppServices.V5.Types.Media.AutoCorrAcquisitionInfo;
using ApiExposureQuality = Evvovik.Api.AppServices.V5.Types.Media.ExposureQuality;
using ApiExposureQualityS42 = VelnoLin.Business.MediaManagement.Contracts.Acquisition.ExposureQualityS42;

using ApiFilterInfo = Evvovik.Api.AppServices.V5.Types.Media.FilterInfo;
using ApiFilterInfoS42 = VelnoLin.Business.MediaManagement.Contracts.Acquisition.FilterInfoS42;
using ApiFindingInfo = Evvovik.Api.AppServices.V5.Types.Media.FindingInfo;
using ApiGeneralAcquisitionInfo = Evvovik.Api.AppServices.V5.Types.Media.GeneralAcquisitionInfo;

using ApiImageHeader = Evvovik.Api.AppServices.V5.Types.Media.ImageHeader;
using ApiImageProcessingHints = Evvovik.Api.AppServices.V5.Types.Media.ImageProcessingHints;
using ApiImageProcessingHintsS42 = VelnoLin.Business.MediaManagement.Contracts.Acquisition.ImageProcessingHintsS42;
using ApiJawFormEnum = Evvovik.Api.AppServices.V5.Types.Media.JawFormEnum;
using ApiJawFormEnumS42 = VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum;

using ApiMaterialInformation = Evvovik.Api.AppServices.V5.Types.Media.MaterialInformation;
using ApiMaterialParameter = VelnoLin.Business.MediaManagement.Contracts.Acquisition.MaterialParameter;
using ApiMediaInfo = Evvovik.Api.AppServices.V5.Types.Media.MediaInfo;
using ApiOrientationMarker = Evvovik.Api.AppServices.V5.Types.Media.OrientationMarker;

using ApiOrientationMarkerS41 = VelnoLin.Business.MediaManagement.Contracts.Acquisition.OrientationMarkerS41;
using ApiPixelFormat = Evvovik.Api.AppServices.V5.Types.Media.PixelFormat;
using ApiSimpleMaterialInformation = Evvovik.Api.AppServices.V5.Types.Media.SimpleMaterialInformation;
using ApiSpatialInformation = Evvovik.Api.AppServices.V5.Types.Media.SpatialInformation;
using ApiTempleWidthEnum = Evvovik.Api.AppServices.V5.Types.Media.TempleWidthEnum;
using DomainTempleWidthEnum = VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum;
using ApiVector3D = Evvovik.Api.AppServices.V5.Types.Media.Vector3D;
using ApiVolumeHeader = Evvovik.Api.AppServices.V5.Types.Media.VolumeHeader;


namespace Evvovik.Api.AppServices.V5.Media
{
    /// <summary>
    /// Holds no state: every member is static and works only on its arguments.
    /// </summary>
    internal static class Extensions
    {
        #region Public methods

        /// <summary>
        /// Builds the API media DTO from the summary's Info block, its descriptor, its filtered
        /// anatomic regions and its findings. The three URLs are copied through unchanged.
        /// </summary>
        public static ApiMediaInfo ToAppServiceDto(this IMediaSummaryContainer mediaSummaryContainer, string previewImageUrl, string url, string acquisitionInfoUrl, IFindingDataService findingDataService) {
            var mediaBaseDescriptorModel = mediaSummaryContainer.Info.MediaDescriptor;

            // Findings are looked up by the numeric Id. The lookup runs before the DTO is built,
            // so a failing service call aborts the whole conversion.
            var findingDtos = findingDataService.GetAllFindingsByMediaId(mediaSummaryContainer.Info.Id, 0, 0, false);

            // Id takes the Guid and ImageNumber takes the numeric Id, so the API exposes both
            // identifiers of the same item.
            return new ApiMediaInfo
            {
                Id                 = mediaSummaryContainer.Info.Guid,
                ImageNumber        = mediaSummaryContainer.Info.Id,
                ContainerHash      = mediaSummaryContainer.Info.Hash,
                Name               = mediaSummaryContainer.Info.Name,
                CreationTimeStamp  = mediaSummaryContainer.Info.CreationTimeStamp,
                Descriptor         = mediaBaseDescriptorModel.ToAppServiceDto(),
                IsXRay             = mediaSummaryContainer.Info.IsXRay,

                AnatomicRegions = AnatomicRegionFilter.FilterAnatomicRegions(mediaSummaryContainer.Info.AnatomicRegions).ToArray(),

                Findings = findingDtos.Select(finding => finding.ToAppServiceDto()).ToArray(),

                PreviewImageUrl    = previewImageUrl,
                Url                = url,
                AcquisitionInfoUrl = acquisitionInfoUrl
            };
        }

        /// <summary>
        /// Copies only the logical name and the classic take type. Other descriptor data does not
        /// reach the API DTO.
        /// </summary>
        public static Evvovik.Api.AppServices.V5.Types.Media.DescriptorInfo ToAppServiceDto(
            this IMediaBaseDescriptorModel mediaBaseDescriptorModel) {
            return new Evvovik.Api.AppServices.V5.Types.Media.DescriptorInfo() {
                LogicalName      = mediaBaseDescriptorModel.LogicalName,
                ClassicTakeType  = mediaBaseDescriptorModel.ClassicTakeType,
            };
        }

        /// <summary>
        /// The domain stores the anatomic regions as one comma-separated string. Empty pieces are
        /// dropped first and then each piece is trimmed. For example, "Upper, ,Lower," splits into
        /// "Upper", " ", "Lower" and trims to "Upper", "", "Lower", so an entry made only of spaces
        /// becomes an empty string instead of being removed.
        /// </summary>
        private static ApiFindingInfo ToAppServiceDto(this FindingDto findingDto) {
            return new ApiFindingInfo() {
                Title            = findingDto.Title,
                Description      = findingDto.Description,
                CreationTimeStamp = findingDto.CreationTimeStamp,
                AnatomicRegions  =
                    findingDto.AnatomicRegions.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries)
                        .Select(anatomicRegion => anatomicRegion.Trim()).ToArray()
            };
        }

        /// <summary>
        /// Writes the general acquisition fields onto the target. Several names differ between the
        /// two sides, so the pairing below is explicit and not by matching names.
        /// </summary>
        public static void MapValuesTo(this ApiGeneralAcquisitionInfo generalAcquisitionInfo,
            DomainAcquisitionInfoS42 target) {
            target.AcquisitionDateTime         = generalAcquisitionInfo.AcquisitionDateTime;
            target.AcquisitionWasInterrupted   = generalAcquisitionInfo.AcquisitionWasInterrupted;
            target.Hardware                    = generalAcquisitionInfo.Hardware;
            // The API's device driver software version is stored as the domain's
            // AcquisitionDriver.
            target.AcquisitionDriver           = generalAcquisitionInfo.DeviceDriverSoftwareVersion;
            target.Vendor                      = generalAcquisitionInfo.Vendor;
            // The API's device firmware version is stored as the domain's SoftwareVersion.
            target.SoftwareVersion             = generalAcquisitionInfo.DeviceFirmwareVersion;
            target.ImageProcessingSoftwareVersion =
                generalAcquisitionInfo.ImageProcessingSoftwareVersion;
            target.CameraSerial        = generalAcquisitionInfo.CameraSerial;
            target.DeviceSerial        = generalAcquisitionInfo.DeviceSerial;
            target.DiaphragmSerial     = generalAcquisitionInfo.DiaphragmSerial;
            target.ExposureTime        = generalAcquisitionInfo.ExposureTime;
            target.ForheadBrace        = generalAcquisitionInfo.ForheadBrace;
            target.ImageAreaDoseProduct = generalAcquisitionInfo.ImageAreaDoseProduct;
            // The jaw form and temple width conversions throw on unlisted enum values. If that
            // happens, the fields assigned above stay written and the ones below stay unchanged.
            target.JawForm             = generalAcquisitionInfo.JawForm.ToFenterix();
            target.SequenceID          = generalAcquisitionInfo.SequenceId;
            target.TempleWidth         = generalAcquisitionInfo.TempleWidth.ToFenterix();
            target.TripodPosition      = generalAcquisitionInfo.TripodPosition;
            target.TubeSerial          = generalAcquisitionInfo.TubeSerial;
            target.XRayTubeCurrent     = generalAcquisitionInfo.XRayTubeCurrent;
            target.XRayTubeVoltage     = generalAcquisitionInfo.XRayTubeVoltage;
        }

        /// <summary>
        /// Copies the single AutoCal value. No other target field is touched.
        /// </summary>
        public static void MapValuesTo(this ApiAutoCorrAcquisitionInfo autoCorrAcquisitionInfo,
            DomainAcquisitionInfoS42 target) {
            target.AutoCal = autoCorrAcquisitionInfo.AutoCal;
        }

        /// <summary>
        /// Each API vector becomes a nullable Vector3D, so a missing point in the request is stored
        /// as null on the target.
        /// </summary>
        public static void MapValuesTo(this ApiSpatialInformation spatialInformation,
            DomainAcquisitionInfoS42 target) {
            target.IncisalPoint    = spatialInformation.IncisalPoint.ToFenterix();
            target.Origin          = spatialInformation.Origin.ToFenterix();
            target.RotationCenter  = spatialInformation.RotationCenter.ToFenterix();
        }

        /// <summary>
        /// Copies only the structure offset.
        /// </summary>
        public static void MapValuesTo(this ApiSimpleMaterialInformation simpleMaterialInformation,
            DomainAcquisitionInfoS42 target) {
            target.StructureOffset = simpleMaterialInformation.StructureOffset;
        }

        /// <summary>
        /// Replaces the target's whole MaterialParameter list with a new one, keeping the array
        /// order. An empty array gives an empty list. The constructor arguments are positional:
        /// name, attenuation at 50 keV, mean, then sigma.
        /// </summary>
        public static void MapValuesTo(this ApiMaterialInformation[] materialInformation,
            DomainAcquisitionInfoS42 target) {
            target.MaterialParameter = materialInformation.Select(mi =>
                new ApiMaterialParameter(mi.DeveloperReadableName, mi.AttenuationAt50KeV,
                    mi.Mean, mi.Sigma)).ToList();
        }

        /// <summary>
        /// A null marker clears the target's OrientationMarker instead of leaving the old value.
        /// </summary>
        public static void MapValuesTo(this ApiOrientationMarker orientationMarker,
            DomainAcquisitionInfoS42 target) {
            target.OrientationMarker = orientationMarker.ToFenterix();
        }

        /// <summary>
        /// Brightness and contrast are clamped to the range -1 to 1 on the way in.
        /// </summary>
        public static void MapValuesTo(this Evvovik.Api.AppServices.V5.Types.Media.ImageProcessingHints imageProcessingHints,
            VelnoLin.Business.MediaManagement.Contracts.Acquisition.AcquisitionInfoS42 target) {
            target.ImageProcessingHints = imageProcessingHints.ToFenterix();
        }

        /// <summary>
        /// The four exposure quality values are copied without any range check.
        /// </summary>
        public static void MapValuesTo(this ApiExposureQuality exposureQuality, DomainAcquisitionInfoS42 target) {
            target.ExposureQuality = exposureQuality.ToFenterix();
        }

        /// <summary>
        /// The pixel format is converted first, so an unsupported format throws before any header
        /// is created. The physical pixel sizes are passed through as given.
        /// </summary>
        public static RasterImageHeader ToFenterix(this ApiImageHeader imageHeader) {
            return new RasterImageHeader(imageHeader.PixelWidth, imageHeader.PixelHeight, imageHeader.PixelFormat.ToWpfPixelFormat(), imageHeader.PhysicalPixelSizeX, imageHeader.PhysicalPixelSizeY);
        }

        /// <summary>
        /// The arguments are positional and must follow the constructor's order: voxel counts X, Y,
        /// Z, then voxel sizes X, Y, Z, then bits per voxel and data bits per voxel.
        /// </summary>
        public static VolumeHeader ToFenterix(this ApiVolumeHeader volumeHeader) {
            return new VolumeHeader(volumeHeader.VoxelCountX, volumeHeader.VoxelCountY, volumeHeader.VoxelCountZ, volumeHeader.VoxelSizeX, volumeHeader.VoxelSizeY, volumeHeader.VoxelSizeZ, volumeHeader.BitsPerVoxel, volumeHeader.DataBitsPerVoxel);
        }

        /// <summary>
        /// Supports exactly five formats, each mapped to the WPF format of the same name.
        /// </summary>
        public static System.Windows.Media.PixelFormat ToWpfPixelFormat(this ApiPixelFormat pixelFormat) {
            switch (pixelFormat) {
                case ApiPixelFormat.Gray8:
                    return PixelFormats.Gray8;
                case ApiPixelFormat.Gray16:
                    return PixelFormats.Gray16;
                case ApiPixelFormat.Bgr24:
                    return PixelFormats.Bgr24;
                case ApiPixelFormat.Bgra32:
                    return PixelFormats.Bgra32;
                case ApiPixelFormat.Bgr32:
                    return PixelFormats.Bgr32;
                // Any other API pixel format, including a value cast from an undefined number, is
                // rejected here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(pixelFormat));
            }
        }

        /// <summary>
        /// Returns null for a null marker, which the matching MapValuesTo relies on to clear the
        /// field. The logical position goes through the Alignment2D mapping, which throws on
        /// unlisted values.
        /// </summary>
        private static ApiOrientationMarkerS41 ToFenterix(this ApiOrientationMarker orientationMarker) {
            if (orientationMarker == null) {
                return null;
            }

            return new ApiOrientationMarkerS41 {
                LogicalPosition = orientationMarker.LogicalPosition.ToFenterix(),
                LRMark          = orientationMarker.LRMark
            };
        }

        /// <summary>
        /// Clamps brightness and contrast to the range -1 to 1. For example, 1.7 becomes 1, -3
        /// becomes -1, and null stays null. Each filter entry is copied into a new list in the same
        /// order.
        /// </summary>
        private static ApiImageProcessingHintsS42 ToFenterix(this ApiImageProcessingHints imageProcessingHints) {
            return new ApiImageProcessingHintsS42 {
                Brightness  = Clamp(imageProcessingHints.Brightness, -1, 1),
                Contrast    = Clamp(imageProcessingHints.Contrast, -1, 1),
                FilterInfos = imageProcessingHints.FilterInfos.Select(filterInfo =>
                    new ApiFilterInfoS42 {
                        FilterKey       = filterInfo.FilterKey,
                        FilterParameter = filterInfo.FilterParameter
                    }).ToList()
            };
        }

        /// <summary>
        /// Converts in the other direction and clamps again, so values stored outside the range -1
        /// to 1 are also bounded on the way out. The filters become an array here instead of a
        /// list.
        /// </summary>
        public static ApiImageProcessingHints ToAppServiceDto(
            this VelnoLin.Business.MediaManagement.Contracts.Acquisition.ImageProcessingHintsS42
                imageProcessingHintsS42) {
            return new ApiImageProcessingHints() {
                Brightness  = Clamp(imageProcessingHintsS42.Brightness, -1, 1),
                Contrast    = Clamp(imageProcessingHintsS42.Contrast, -1, 1),
                FilterInfos = imageProcessingHintsS42.FilterInfos.Select(filterInfoS42 =>
                    new ApiFilterInfo() {
                        FilterKey       = filterInfoS42.FilterKey,
                        FilterParameter = filterInfoS42.FilterParameter
                    }).ToArray()
            };
        }

        /// <summary>
        /// Copies the four values as they are. Unlike the hints, no clamping is applied.
        /// </summary>
        private static ApiExposureQualityS42 ToFenterix(this ApiExposureQuality exposureQuality) {
            return new ApiExposureQualityS42 {
                Low     = exposureQuality.Low,
                High    = exposureQuality.High,
                Optimum = exposureQuality.Optimum,
                Value   = exposureQuality.Value
            };
        }

        /// <summary>
        /// Null passes through unchanged. Otherwise the value is raised to min and then lowered to
        /// max. For example, 2.5 becomes Max(-1, 2.5) = 2.5 and then Min(1, 2.5) = 1. Because Min
        /// is applied last, a min above max always yields max. A NaN input stays NaN, because
        /// Math.Max and Math.Min return NaN when given it.
        /// </summary>
        private static double? Clamp(double? value, double min, double max) {
            if (value == null)
                return null;
            return Math.Min(max, Math.Max(min, value.GetValueOrDefault()));
        }

        /// <summary>
        /// Null maps to null, and the three named forms map to the domain forms of the same name.
        /// </summary>
        private static ApiJawFormEnumS42? ToFenterix(this ApiJawFormEnum? jawForm) {
            switch (jawForm) {
                case null:
                    return null;
                case ApiJawFormEnum.Regular:
                    return ApiJawFormEnumS42.Regular;
                case ApiJawFormEnum.Pointed:
                    return ApiJawFormEnumS42.Pointed;
                case ApiJawFormEnum.Angular:
                    return ApiJawFormEnumS42.Angular;
            }

            // Reached by any non-null value that no case matched, for example an integer cast to
            // the enum.
            throw new ArgumentOutOfRangeException(nameof(jawForm));
        }

        /// <summary>
        /// Null maps to null, and Small, Medium and Large map by name to the domain values.
        /// </summary>
        private static DomainTempleWidthEnum? ToFenterix(this ApiTempleWidthEnum? templeWidth) {
            switch (templeWidth) {
                case null:
                    return null;
                case ApiTempleWidthEnum.Small:
                    return DomainTempleWidthEnum.Small;
                case ApiTempleWidthEnum.Medium:
                    return DomainTempleWidthEnum.Medium;
                case ApiTempleWidthEnum.Large:
                    return DomainTempleWidthEnum.Large;
            }

            // Reached by any non-null value that no case matched.
            throw new ArgumentOutOfRangeException(nameof(templeWidth));
        }

        /// <summary>
        /// Pairs all eleven alignment names one to one. Any value missing from this list throws, so
        /// a value added to either enum must also be added here.
        /// </summary>
        private static VelnoLin.Tools.Types.Alignment2D ToFenterix(this ApiAlignment2D alignment2D) {
            switch (alignment2D) {
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.Undefined:
                    return DomainAlignment2D.Undefined;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.TopLeft:
                    return DomainAlignment2D.TopLeft;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.TopCenter:
                    return DomainAlignment2D.TopCenter;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.TopRight:
                    return DomainAlignment2D.TopRight;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.CenterLeft:
                    return DomainAlignment2D.CenterLeft;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.CenterCenter:
                    return DomainAlignment2D.CenterCenter;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.CenterRight:
                    return DomainAlignment2D.CenterRight;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.BottomLeft:
                    return DomainAlignment2D.BottomLeft;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.BottomCenter:
                    return DomainAlignment2D.BottomCenter;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.BottomRight:
                    return DomainAlignment2D.BottomRight;
                case Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.Stretch:
                    return DomainAlignment2D.Stretch;
            }
            // Reached when the API value matches none of the eleven cases.
            throw new ArgumentOutOfRangeException(nameof(alignment2D));
        }

        /// <summary>
        /// This is the mirror of the mapping above. The two tables must stay in step, or a value
        /// that converts one way will throw on the way back.
        /// </summary>
        public static ApiAlignment2D ToAppServiceDto(this DomainAlignment2D alignment2D) {
            switch (alignment2D) {
                case DomainAlignment2D.Undefined:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.Undefined;
                case DomainAlignment2D.TopLeft:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.TopLeft;
                case DomainAlignment2D.TopCenter:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.TopCenter;
                case DomainAlignment2D.TopRight:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.TopRight;
                case DomainAlignment2D.CenterLeft:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.CenterLeft;
                case DomainAlignment2D.CenterCenter:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.CenterCenter;
                case DomainAlignment2D.CenterRight:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.CenterRight;
                case DomainAlignment2D.BottomLeft:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.BottomLeft;
                case DomainAlignment2D.BottomCenter:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.BottomCenter;
                case DomainAlignment2D.BottomRight:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.BottomRight;
                case DomainAlignment2D.Stretch:
                    return Evvovik.Api.AppServices.V5.Types.Media.Alignment2D.Stretch;
            }
            throw new ArgumentOutOfRangeException(nameof(alignment2D));
        }

        /// <summary>
        /// The domain vector is a WPF value type, so the result is made nullable to carry a missing
        /// API vector as null.
        /// </summary>
        private static Vector3D? ToFenterix(this ApiVector3D vector3D) {
            return vector3D == null ? (Vector3D?)null : new Vector3D(vector3D.X, vector3D.Y, vector3D.Z);
        }

        /// <summary>
        /// Unwraps the nullable once per component. A null vector becomes a null API object.
        /// </summary>
        private static ApiVector3D ToAppServiceDto(this Vector3D? vector3D) {
            return vector3D == null ?
                null :
                new ApiVector3D(vector3D.GetValueOrDefault().X, vector3D.GetValueOrDefault().Y, vector3D.GetValueOrDefault().Z);
        }

        /// <summary>
        /// Returns null for null input. Otherwise each of the three points is converted, and any
        /// point that is missing stays null.
        /// </summary>
        public static ApiSpatialInformation ToAppServiceDto(this ISpatialInformation spatialInformation) {
            if (spatialInformation == null) {
                return null;
            }

            return new ApiSpatialInformation {
                RotationCenter = spatialInformation.RotationCenter.ToAppServiceDto(),
                IncisalPoint   = spatialInformation.IncisalPoint.ToAppServiceDto(),
                Origin         = spatialInformation.Origin.ToAppServiceDto()
            };
        }


        /// <summary>
        /// Each API name has the internal classification of the same name. The pairing is by case,
        /// not by numeric value, so renaming either side needs this table updated.
        /// </summary>
        internal static VelnoLin.Tools.Extensions.Media.MediaClassification ToFenterix(
            this Types.Descriptor.RegistrationMediaClassification
                registrationMediaClassification) {
            // Lists nineteen classifications. Any unlisted value reaches the default case.
            switch (registrationMediaClassification) {
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRay:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRay;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRayOPG:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayOPG;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRayCeph:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCeph;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRayCephLateral:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayCephLateral;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRayBitewing:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayBitewing;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRayTMJ:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayTMJ;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRaySinus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRaySinus;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralXRayVolume:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralXRayVolume;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralPhoto:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralPhoto;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralPhotoStatus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralPhotoStatus;
                case Types.Descriptor.RegistrationMediaClassification.ExtraoralVideo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.ExtraoralVideo;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralXRay:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRay;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralXRayStatus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayStatus;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralXRayBitewing:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayBitewing;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralXRayEndoSequence:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralXRayEndoSequence;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralPhoto:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralPhoto;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralPhotoStatus:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralPhotoStatus;
                case Types.Descriptor.RegistrationMediaClassification.IntraoralVideo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.IntraoralVideo;
                case Types.Descriptor.RegistrationMediaClassification.Photo:
                    return VelnoLin.Tools.Extensions.Media.MediaClassification.Photo;
                // The message includes the unmatched value, so a new API classification that has
                // no mapping shows up by name.
                default:
                    throw new ArgumentOutOfRangeException("registrationMediaClassification",
                        $"Unknown RegistrationMediaClassification value: {registrationMediaClassification}");
            }
        }


        /// <summary>
        /// Produces one localization for each configuration, in the same order. Culture, short name
        /// and verbose name are passed positionally.
        /// </summary>
        internal static MediaDescriptorLocalization[] ToFenterix(
            this Types.Descriptor.DescriptorLocalizationConfiguration[] descriptorLocalizationConfigurations) {
            return descriptorLocalizationConfigurations.Select(descriptorLocalizationConfiguration =>
                new MediaDescriptorLocalization(descriptorLocalizationConfiguration.Culture,
                    descriptorLocalizationConfiguration.ShortName,
                    descriptorLocalizationConfiguration.VerboseName)).ToArray();
        }

        #endregion
    }
}
