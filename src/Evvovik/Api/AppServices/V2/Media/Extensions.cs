/*
 * Converts media data between the app-service DTO types and the business and WPF media types, in
 * both directions. Outgoing, a media summary becomes a MediaInfo, and its findings are fetched
 * from the finding data service and converted one by one. Incoming, several MapValuesTo overloads
 * each write their own disjoint set of properties onto one shared AcquisitionInfoS42, so a caller
 * can apply them in any order. Enum conversions are explicit switches that throw
 * ArgumentOutOfRangeException for any value without a case. Nullable inputs and null references
 * pass through as null, and the methods keep no state.
 */
namespace Evvovik.Api.AppServices.V2.Media
{
    using System;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
    using VelnoLin.Tools.Extensions.Media.Contracts;
    using VelnoLin.Tools.Types;

    using DescriptorInfo = Evvovik.Api.AppServices.V2.Types.Media.DescriptorInfo;
    using GeneralAcquisitionInfo = Evvovik.Api.AppServices.V2.Types.Media.GeneralAcquisitionInfo;
    using JawFormEnum = Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum;
    using MediaInfo = Evvovik.Api.AppServices.V2.Types.Media.MediaInfo;
    using OrientationMarker = Evvovik.Api.AppServices.V2.Types.Media.OrientationMarker;
    using PixelFormat = Evvovik.Api.AppServices.V2.Types.Media.PixelFormat;
    using SpatialInformation = Evvovik.Api.AppServices.V2.Types.Media.SpatialInformation;
    using TempleWidthEnum = Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum;
    using Vector3D = Evvovik.Api.AppServices.V2.Types.Media.Vector3D;

    internal static class Extensions
    {
        /// <summary>
        /// The finding lookup runs on every call, so mapping many summaries costs one data-service
        /// query each.
        /// </summary>
        public static MediaInfo ToAppServiceDto(
            this VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer that,
            string previewImageUrl,
            string url,
            string acquisitionInfoUrl,
            VelnoLin.Data.FindingManagement.Contracts.IFindingDataService findingDataService)
        {
            // Findings are looked up by the numeric Info.Id, while the DTO's Id below is the
            // Info.Guid; the two identifiers must not be swapped.
            var findings = findingDataService.GetAllFindingsByMediaId(that.Info.Id, 0, 0, false);

            // Each collection is materialised with ToArray, so the DTO holds fixed arrays rather
            // than lazy queries over the summary or the data-service result.
            return new MediaInfo
                       {
                           Id = that.Info.Guid,
                           ContainerHash = that.Info.Hash,
                           Name = that.Info.Name,
                           CreationTimeStamp = that.Info.CreationTimeStamp,
                           Descriptor = that.Info.MediaDescriptor.ToAppServiceDto(),
                           IsXRay = that.Info.IsXRay,
                           AnatomicRegions = that.Info.AnatomicRegions.ToArray(),
                           Findings = findings.Select(it => it.ToAppServiceDto()).ToArray(),
                           PreviewImageUrl = previewImageUrl,
                           Url = url,
                           AcquisitionInfoUrl = acquisitionInfoUrl
                       };
        }

        public static DescriptorInfo ToAppServiceDto(
            this VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel that)
        {
            return new DescriptorInfo { LogicalName = that.LogicalName, ClassicTakeType = that.ClassicTakeType };
        }

        /// <summary>
        /// AnatomicRegions arrives as one comma-separated string. Empty entries are removed before
        /// trimming, so "A, B,,C" gives ["A", "B", "C"], while an entry of only spaces, as in "A,
        /// ,B", comes out as an empty string.
        /// </summary>
        private static Types.Media.FindingInfo ToAppServiceDto(this VelnoLin.Data.Dto.FindingDto that)
        {
            return new Types.Media.FindingInfo
                       {
                           Title = that.Title,
                           Description = that.Description,
                           CreationTimeStamp = that.CreationTimeStamp,
                           AnatomicRegions =
                               that.AnatomicRegions.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                               .Select(it => it.Trim())
                               .ToArray()
                       };
        }

        /// <summary>
        /// Some names differ between the two types: DeviceDriverSoftwareVersion goes to
        /// AcquisitionDriver and DeviceFirmwareVersion goes to SoftwareVersion. Keep this pairing
        /// when editing.
        /// </summary>
        public static void MapValuesTo(this GeneralAcquisitionInfo that, AcquisitionInfoS42 target)
        {
            target.AcquisitionDateTime = that.AcquisitionDateTime;
            target.AcquisitionWasInterrupted = that.AcquisitionWasInterrupted;
            target.Hardware = that.Hardware;
            target.AcquisitionDriver = that.DeviceDriverSoftwareVersion;
            target.SoftwareVersion = that.DeviceFirmwareVersion;
            target.ImageProcessingSoftwareVersion = that.ImageProcessingSoftwareVersion;
            target.CameraSerial = that.CameraSerial;
            target.DeviceSerial = that.DeviceSerial;
            target.DiaphragmSerial = that.DiaphragmSerial;
            target.ExposureTime = that.ExposureTime;
            target.ForheadBrace = that.ForheadBrace;
            target.ImageAreaDoseProduct = that.ImageAreaDoseProduct;
            // This throws for a jaw form without a case, and the assignments above it have already
            // been written to target by then, so a failure leaves target partly filled.
            target.JawForm = that.JawForm.ToFenterix();
            target.Region = that.Region;
            target.SequenceID = that.SequenceId;
            target.TakeType = that.TakeType;
            // As with JawForm, an unmapped value throws after the earlier properties have been
            // set.
            target.TempleWidth = that.TempleWidth.ToFenterix();
            target.TripodPosition = that.TripodPosition;
            target.TubeSerial = that.TubeSerial;
            target.XRayTubeCurrent = that.XRayTubeCurrent;
            target.XRayTubeVoltage = that.XRayTubeVoltage;
        }

        /// <summary>
        /// Writes only AutoCal, which no other overload touches.
        /// </summary>
        public static void MapValuesTo(this Types.Media.AutoCorrAcquisitionInfo that, AcquisitionInfoS42 target)
        {
            target.AutoCal = that.AutoCal;
        }

        /// <summary>
        /// A null point in the DTO becomes a null Vector3D on the target rather than a zero vector.
        /// </summary>
        public static void MapValuesTo(this Types.Media.SpatialInformation that, AcquisitionInfoS42 target)
        {
            target.IncisalPoint = that.IncisalPoint.ToFenterix();
            target.Origin = that.Origin.ToFenterix();
            target.RotationCenter = that.RotationCenter.ToFenterix();
        }

        public static void MapValuesTo(this Types.Media.SimpleMaterialInformation that, AcquisitionInfoS42 target)
        {
            target.StructureOffset = that.StructureOffset;
        }

        /// <summary>
        /// A null marker produces a null OrientationMarker on the target, because the private
        /// conversion returns null for it.
        /// </summary>
        public static void MapValuesTo(this OrientationMarker that, AcquisitionInfoS42 target)
        {
            target.OrientationMarker = that.ToFenterix();
        }

        /// <summary>
        /// The pixel format goes through ToWpfPixelFormat, so a header with a format outside its
        /// four cases throws here.
        /// </summary>
        public static RasterImageHeader ToFenterix(this Types.Media.ImageHeader that)
        {
            return new RasterImageHeader(
                that.PixelWidth,
                that.PixelHeight,
                that.PixelFormat.ToWpfPixelFormat(),
                that.PhysicalPixelSizeX,
                that.PhysicalPixelSizeY);
        }

        /// <summary>
        /// The constructor takes its arguments by position, so the X/Y/Z order and the order of
        /// BitsPerVoxel before DataBitsPerVoxel must match the VolumeHeader constructor.
        /// </summary>
        public static VolumeHeader ToFenterix(this Types.Media.VolumeHeader that)
        {
            return new VolumeHeader(
                that.VoxelCountX,
                that.VoxelCountY,
                that.VoxelCountZ,
                that.VoxelSizeX,
                that.VoxelSizeY,
                that.VoxelSizeZ,
                that.BitsPerVoxel,
                that.DataBitsPerVoxel);
        }

        /// <summary>
        /// Only Gray16, Bgr24, Bgra32 and Bgr32 have cases. Adding a format to the DTO enum without
        /// a case here makes every header that uses it throw.
        /// </summary>
        public static System.Windows.Media.PixelFormat ToWpfPixelFormat(this PixelFormat that)
        {
            switch (that)
            {
                case PixelFormat.Gray16:
                    return PixelFormats.Gray16;

                case PixelFormat.Bgr24:
                    return PixelFormats.Bgr24;

                case PixelFormat.Bgra32:
                    return PixelFormats.Bgra32;

                case PixelFormat.Bgr32:
                    return PixelFormats.Bgr32;
                default:
                    throw new ArgumentOutOfRangeException("that");
            }
        }

        private static OrientationMarkerS41 ToFenterix(this Types.Media.OrientationMarker that)
        {
            // The cast to object makes this a reference null check that skips any == operator the
            // DTO type might overload.
            if ((object)that == null)
            {
                return null;
            }

            // LogicalPosition is converted by the private Alignment2D mapping, which throws for
            // values without a case, such as a bottom-extend position.
            return new OrientationMarkerS41 { LogicalPosition = that.LogicalPosition.ToFenterix(), LRMark = that.LRMark };
        }

        /// <summary>
        /// Null stays null. Each named value maps to the member with the same name, and any other
        /// value throws.
        /// </summary>
        private static VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum? ToFenterix(this JawFormEnum? that)
        {
            switch (that)
            {
                case null:
                    return null;

                case JawFormEnum.Regular:
                    return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Regular;
                case JawFormEnum.Pointed:
                    return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Pointed;
                case JawFormEnum.Angular:
                    return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Angular;

                default:
                    throw new ArgumentOutOfRangeException("that");
            }
        }

        /// <summary>
        /// Built like the jaw-form mapping: null passes through, Small, Medium and Large map by
        /// name, and anything else throws.
        /// </summary>
        private static VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum? ToFenterix(this Types.Media.TempleWidthEnum? that)
        {
            switch (that)
            {
                case null:
                    return null;

                case TempleWidthEnum.Small:
                    return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Small;
                case TempleWidthEnum.Medium:
                    return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Medium;
                case TempleWidthEnum.Large:
                    return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Large;

                default:
                    throw new ArgumentOutOfRangeException("that");
            }
        }

        /// <summary>
        /// A name-for-name mapping; Center is the domain's CenterCenter, and the domain stretches
        /// where the API extends (TopExtend, CenterExtend). There is no BottomExtend case, so such a
        /// value, or any value without a case, throws. Edit this together with the reverse mapping
        /// below so that round trips keep working.
        /// </summary>
        private static Alignment2D ToFenterix(this Types.Media.Alignment2D that)
        {
            switch (that)
            {
                case Types.Media.Alignment2D.TopLeft:
                    return Alignment2D.TopLeft;

                case Types.Media.Alignment2D.TopCenter:
                    return Alignment2D.TopCenter;

                case Types.Media.Alignment2D.TopRight:
                    return Alignment2D.TopRight;

                case Types.Media.Alignment2D.TopExtend:
                    return Alignment2D.Stretch;

                case Types.Media.Alignment2D.CenterLeft:
                    return Alignment2D.CenterLeft;

                case Types.Media.Alignment2D.Center:
                    return Alignment2D.CenterCenter;

                case Types.Media.Alignment2D.CenterRight:
                    return Alignment2D.CenterRight;

                case Types.Media.Alignment2D.CenterExtend:
                    return Alignment2D.Stretch;

                case Types.Media.Alignment2D.BottomLeft:
                    return Alignment2D.BottomLeft;

                case Types.Media.Alignment2D.BottomCenter:
                    return Alignment2D.BottomCenter;

                case Types.Media.Alignment2D.BottomRight:
                    return Alignment2D.BottomRight;

                default:
                    throw new ArgumentOutOfRangeException("that");
            }
        }

        /// <summary>
        /// The inverse of the private mapping above; Stretch comes back as CenterExtend. Any other
        /// value throws.
        /// </summary>
        public static Types.Media.Alignment2D ToAppServiceDto(this Alignment2D that)
        {
            switch (that)
            {
                case Alignment2D.TopLeft:
                    return Types.Media.Alignment2D.TopLeft;

                case Alignment2D.TopCenter:
                    return Types.Media.Alignment2D.TopCenter;

                case Alignment2D.TopRight:
                    return Types.Media.Alignment2D.TopRight;

                case Alignment2D.CenterLeft:
                    return Types.Media.Alignment2D.CenterLeft;

                case Alignment2D.CenterCenter:
                    return Types.Media.Alignment2D.Center;

                case Alignment2D.CenterRight:
                    return Types.Media.Alignment2D.CenterRight;

                case Alignment2D.Stretch:
                    return Types.Media.Alignment2D.CenterExtend;

                case Alignment2D.BottomLeft:
                    return Types.Media.Alignment2D.BottomLeft;

                case Alignment2D.BottomCenter:
                    return Types.Media.Alignment2D.BottomCenter;

                case Alignment2D.BottomRight:
                    return Types.Media.Alignment2D.BottomRight;

                default:
                    throw new ArgumentOutOfRangeException("that");
            }
        }

        /// <summary>
        /// Turns a DTO reference into a nullable WPF struct, so a missing point stays absent
        /// instead of becoming (0, 0, 0).
        /// </summary>
        private static System.Windows.Media.Media3D.Vector3D? ToFenterix(this Types.Media.Vector3D that)
        {
            return
                (object)that != null
                    ? new System.Windows.Media.Media3D.Vector3D(that.X, that.Y, that.Z)
                    : (System.Windows.Media.Media3D.Vector3D?)null;
        }

        /// <summary>
        /// The inverse of the conversion above: an empty nullable gives a null DTO, and otherwise
        /// X, Y and Z are copied in order.
        /// </summary>
        private static Types.Media.Vector3D ToAppServiceDto(this System.Windows.Media.Media3D.Vector3D? that)
        {
            if (!that.HasValue)
            {
                return null;
            }

            return new Types.Media.Vector3D(that.Value.X, that.Value.Y, that.Value.Z);
        }

        /// <summary>
        /// Each point is converted on its own, so any point without a value comes out null in the
        /// DTO, and the others are unaffected.
        /// </summary>
        public static SpatialInformation ToAppServiceDto(this ISpatialInformation that)
        {
            return new SpatialInformation
                       {
                           RotationCenter = that.RotationCenter.ToAppServiceDto(),
                           IncisalPoint = that.IncisalPoint.ToAppServiceDto(),
                           Origin = that.Origin.ToAppServiceDto()
                       };
        }
    }
}
