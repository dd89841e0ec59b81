/*
 * Converts application-service acquisition data into the FENTERIX acquisition record and media
 * headers, and converts FENTERIX descriptors, alignments and vectors back into service DTOs. Each
 * MapValuesTo overload fills its own set of fields on one AcquisitionInfoS42. No field is set by
 * two overloads, so a caller can apply several of them to the same target in any order without one
 * overwriting another. Nested values go through private ToFenterix helpers, where null inputs stay
 * null.
 */
namespace Evvovik.Api.AppServices.V2.Internal.Client.AttachHelper
{
  using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
  using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
  using Evvovik.Api.AppServices.V2.Types.Media;
  using System;
  using System.Windows.Media;
  using PixelFormat = Evvovik.Api.AppServices.V2.Types.Media.PixelFormat;

  /// <summary>
  /// Maps between the application-service types and the FENTERIX media types. Enum mappings throw
  /// ArgumentOutOfRangeException for any value without a counterpart instead of passing it through.
  /// </summary>
  internal static class Extensions
  {
    /// <summary>
    /// Copies only the logical name and the classic take type; no other descriptor data reaches the
    /// DTO.
    /// </summary>
    public static DescriptorInfo ToAppServiceDto(this IMediaBaseDescriptorModel that)
    {
      return new DescriptorInfo
               {
                 LogicalName = that.LogicalName,
                 ClassicTakeType = that.ClassicTakeType
               };
    }

    /// <summary>
    /// Field-by-field copy that overwrites each listed target field with the source value; only
    /// JawForm and TempleWidth are converted, and both keep null as null.
    /// </summary>
    public static void MapValuesTo(this GeneralAcquisitionInfo that, AcquisitionInfoS42 target)
    {
      target.AcquisitionDateTime = that.AcquisitionDateTime;
      target.AcquisitionWasInterrupted = that.AcquisitionWasInterrupted;
      target.Hardware = that.Hardware;
      // Source and target names differ here: the driver software version goes to AcquisitionDriver
      // and the firmware version goes to SoftwareVersion.
      target.AcquisitionDriver = that.DeviceDriverSoftwareVersion;
      target.SoftwareVersion = that.DeviceFirmwareVersion;
      target.ImageProcessingSoftwareVersion = that.ImageProcessingSoftwareVersion;
      target.CameraSerial = that.CameraSerial;
      target.DeviceSerial = that.DeviceSerial;
      target.DiaphragmSerial = that.DiaphragmSerial;
      target.ExposureTime = that.ExposureTime;
      target.ForheadBrace = that.ForheadBrace;
      target.ImageAreaDoseProduct = that.ImageAreaDoseProduct;
      target.JawForm = that.JawForm.ToFenterix();
      target.Region = that.Region;
      target.SequenceID = that.SequenceId;
      target.TakeType = that.TakeType;
      target.TempleWidth = that.TempleWidth.ToFenterix();
      target.TripodPosition = that.TripodPosition;
      target.TubeSerial = that.TubeSerial;
      target.XRayTubeCurrent = that.XRayTubeCurrent;
      target.XRayTubeVoltage = that.XRayTubeVoltage;
    }

    /// <summary>
    /// Sets only AutoCal and leaves every other field of the target untouched.
    /// </summary>
    public static void MapValuesTo(this AutoCorrAcquisitionInfo that, AcquisitionInfoS42 target)
    {
      target.AutoCal = that.AutoCal;
    }

    /// <summary>
    /// Each point goes through the nullable vector helper, so an absent point stays null on the
    /// target instead of becoming a zero vector.
    /// </summary>
    public static void MapValuesTo(this SpatialInformation that, AcquisitionInfoS42 target)
    {
      target.IncisalPoint = that.IncisalPoint.ToFenterix();
      target.Origin = that.Origin.ToFenterix();
      target.RotationCenter = that.RotationCenter.ToFenterix();
    }

    public static void MapValuesTo(this SimpleMaterialInformation that, AcquisitionInfoS42 target)
    {
      target.StructureOffset = that.StructureOffset;
    }

    /// <summary>
    /// Works even when the marker itself is null, because an extension method can be called on a
    /// null receiver and the private ToFenterix returns null for it.
    /// </summary>
    public static void MapValuesTo(this OrientationMarker that, AcquisitionInfoS42 target)
    {
      target.OrientationMarker = that.ToFenterix();
    }

    /// <summary>
    /// Width, height and physical pixel sizes pass through unchanged; the pixel format goes through
    /// ToWpfPixelFormat, so an unsupported format throws before any header is built.
    /// </summary>
    public static VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader ToFenterix(this ImageHeader that)
    {
      return new VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader(that.PixelWidth, that.PixelHeight, that.PixelFormat.ToWpfPixelFormat(), that.PhysicalPixelSizeX, that.PhysicalPixelSizeY);
    }

    public static VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader ToFenterix(this VolumeHeader that)
    {
      // Forwards the three voxel counts, the three voxel sizes, then BitsPerVoxel and
      // DataBitsPerVoxel, positionally and without conversion.
      return new VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader(that.VoxelCountX, that.VoxelCountY, that.VoxelCountZ, that.VoxelSizeX, that.VoxelSizeY, that.VoxelSizeZ, that.BitsPerVoxel, that.DataBitsPerVoxel);
    }

    /// <summary>
    /// Only four formats are supported, and each maps to the WPF format of the same name; for
    /// example, Bgr24 becomes PixelFormats.Bgr24 with 24 bits per pixel, and any other value
    /// throws.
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
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Null in, null out; otherwise LogicalPosition goes through the Alignment2D mapping, so a
    /// TopExtend position is stored as Stretch, and LRMark is copied unchanged.
    /// </summary>
    private static OrientationMarkerS41 ToFenterix(this OrientationMarker that)
    {
      if (that == null)
      {
        return null;
      }

      return new OrientationMarkerS41
               {
                 LogicalPosition = that.LogicalPosition.ToFenterix(),
                 LRMark = that.LRMark
               };
    }

    /// <summary>
    /// Null stays null, so an unset jaw form is not forced to a value; Regular, Pointed and Angular
    /// each map one to one.
    /// </summary>
    private static VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum? ToFenterix(this Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum? that)
    {
      if (that == null)
      {
        return null;
      }

      switch (that.Value)
      {
        case Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum.Regular:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Regular;
        case Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum.Pointed:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Pointed;
        case Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum.Angular:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Angular;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Follows the same pattern as the jaw-form mapping: null stays null, and Small, Medium and
    /// Large each map one to one.
    /// </summary>
    private static VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum? ToFenterix(this Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum? that)
    {
      if (that == null)
      {
        return null;
      }

      switch (that.Value)
      {
        case Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum.Small:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Small;
        case Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum.Medium:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Medium;
        case Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum.Large:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Large;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Both Alignment2D mappings must list the same members, or round-tripping a value will throw
    /// in one direction; Center is the domain's CenterCenter, and the domain stretches where the API
    /// extends (Stretch comes back as CenterExtend).
    /// </summary>
    private static VelnoLin.Tools.Types.Alignment2D ToFenterix(this Alignment2D that)
    {
      // TopExtend and CenterExtend both land on Stretch, so the mapping loses which one was sent;
      // TopExtend therefore comes back as CenterExtend after a round trip.
      switch (that)
      {
        case Alignment2D.TopLeft:
          return VelnoLin.Tools.Types.Alignment2D.TopLeft;
        case Alignment2D.TopCenter:
          return VelnoLin.Tools.Types.Alignment2D.TopCenter;
        case Alignment2D.TopRight:
          return VelnoLin.Tools.Types.Alignment2D.TopRight;
        case Alignment2D.TopExtend:
          return VelnoLin.Tools.Types.Alignment2D.Stretch;
        case Alignment2D.CenterLeft:
          return VelnoLin.Tools.Types.Alignment2D.CenterLeft;
        case Alignment2D.Center:
          return VelnoLin.Tools.Types.Alignment2D.CenterCenter;
        case Alignment2D.CenterRight:
          return VelnoLin.Tools.Types.Alignment2D.CenterRight;
        case Alignment2D.CenterExtend:
          return VelnoLin.Tools.Types.Alignment2D.Stretch;
        case Alignment2D.BottomLeft:
          return VelnoLin.Tools.Types.Alignment2D.BottomLeft;
        case Alignment2D.BottomCenter:
          return VelnoLin.Tools.Types.Alignment2D.BottomCenter;
        case Alignment2D.BottomRight:
          return VelnoLin.Tools.Types.Alignment2D.BottomRight;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Ten domain members are recognized, and Stretch is the only one that produces an Extend value
    /// in the result; any other domain value throws.
    /// </summary>
    public static Alignment2D ToAppServiceDto(this VelnoLin.Tools.Types.Alignment2D that)
    {
      switch (that)
      {
        case VelnoLin.Tools.Types.Alignment2D.TopLeft:
          return Alignment2D.TopLeft;
        case VelnoLin.Tools.Types.Alignment2D.TopCenter:
          return Alignment2D.TopCenter;
        case VelnoLin.Tools.Types.Alignment2D.TopRight:
          return Alignment2D.TopRight;
        case VelnoLin.Tools.Types.Alignment2D.CenterLeft:
          return Alignment2D.CenterLeft;
        case VelnoLin.Tools.Types.Alignment2D.CenterCenter:
          return Alignment2D.Center;
        case VelnoLin.Tools.Types.Alignment2D.CenterRight:
          return Alignment2D.CenterRight;
        case VelnoLin.Tools.Types.Alignment2D.Stretch:
          return Alignment2D.CenterExtend;
        case VelnoLin.Tools.Types.Alignment2D.BottomLeft:
          return Alignment2D.BottomLeft;
        case VelnoLin.Tools.Types.Alignment2D.BottomCenter:
            return Alignment2D.BottomCenter;
        case VelnoLin.Tools.Types.Alignment2D.BottomRight:
            return Alignment2D.BottomRight;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Takes the service vector, which may be a null reference, and returns a nullable WPF struct,
    /// copying X, Y and Z when it is present.
    /// </summary>
    private static System.Windows.Media.Media3D.Vector3D? ToFenterix(this Vector3D that)
    {
      if (that != null)
      {
        return new System.Windows.Media.Media3D.Vector3D(that.X, that.Y, that.Z);
      }

      return null;
    }

    /// <summary>
    /// Requires a value: reading Value on a null input throws InvalidOperationException, so callers
    /// must check HasValue first.
    /// </summary>
    public static Vector3D ToAppServiceDto(this System.Windows.Media.Media3D.Vector3D? that)
    {
      return new Vector3D(that.Value.X, that.Value.Y, that.Value.Z);
    }
  }
}
