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
    public static DescriptorInfo ToAppServiceDto(this IMediaBaseDescriptorModel that)
    {
      return new DescriptorInfo
               {
                 LogicalName = that.LogicalName,
                 ClassicTakeType = that.ClassicTakeType
               };
    }

    /// <summary>
    /// Overwrites every listed field of the target, including with nulls.
    /// DeviceDriverSoftwareVersion lands in AcquisitionDriver and DeviceFirmwareVersion in
    /// SoftwareVersion, so the target names differ from the source names.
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
      // Null jaw form and temple width stay null; only unknown non-null values throw.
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

    public static void MapValuesTo(this AutoCorrAcquisitionInfo that, AcquisitionInfoS42 target)
    {
      target.AutoCal = that.AutoCal;
    }

    /// <summary>
    /// Missing vectors map to null rather than to a zero vector.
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
    /// A null marker sets the target's marker to null rather than leaving an earlier value.
    /// </summary>
    public static void MapValuesTo(this OrientationMarker that, AcquisitionInfoS42 target)
    {
      target.OrientationMarker = that.ToFenterix();
    }

    /// <summary>
    /// Unlike the header built in Attach, this keeps the physical pixel sizes.
    /// </summary>
    public static VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader ToFenterix(this ImageHeader that)
    {
      return new VelnoLin.Tools.Extensions.Media.Contracts.RasterImageHeader(that.PixelWidth, that.PixelHeight, that.PixelFormat.ToWpfPixelFormat(), that.PhysicalPixelSizeX, that.PhysicalPixelSizeY);
    }

    public static VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader ToFenterix(this VolumeHeader that)
    {
      return new VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader(that.VoxelCountX, that.VoxelCountY, that.VoxelCountZ, that.VoxelSizeX, that.VoxelSizeY, that.VoxelSizeZ, that.BitsPerVoxel, that.DataBitsPerVoxel);
    }

    /// <summary>
    /// Only four formats are supported; for example Gray16 maps to WPF Gray16, and any other value
    /// throws before pixel data is interpreted.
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
    /// Null stays null so an absent marker is not turned into a default one.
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

    private static VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum? ToFenterix(this Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum? that)
    {
      if (that == null)
      {
        return null;
      }

      switch (that.Value)
      {
        case Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum.F:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.F;
        case Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum.Medium:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Medium;
        case Evvovik.Api.AppServices.V2.Types.Media.JawFormEnum.Small:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.JawFormEnum.Small;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    private static VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum? ToFenterix(this Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum? that)
    {
      if (that == null)
      {
        return null;
      }

      switch (that.Value)
      {
        case Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum.Normal:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Normal;
        case Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum.Slim:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Slim;
        case Evvovik.Api.AppServices.V2.Types.Media.TempleWidthEnum.Wide:
          return VelnoLin.Business.MediaManagement.Contracts.Acquisition.TempleWidthEnum.Wide;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Both Alignment2D mappings must list the same members, or round-tripping a value will throw
    /// in one direction.
    /// </summary>
    private static VelnoLin.Tools.Types.Alignment2D ToFenterix(this Alignment2D that)
    {
      switch (that)
      {
        case Alignment2D.Lt:
          return VelnoLin.Tools.Types.Alignment2D.Lt;
        case Alignment2D.Lc:
          return VelnoLin.Tools.Types.Alignment2D.Lc;
        case Alignment2D.Lb:
          return VelnoLin.Tools.Types.Alignment2D.Lb;
        case Alignment2D.Ct:
          return VelnoLin.Tools.Types.Alignment2D.Ct;
        case Alignment2D.Cc:
          return VelnoLin.Tools.Types.Alignment2D.Cc;
        case Alignment2D.Cb:
          return VelnoLin.Tools.Types.Alignment2D.Cb;
        case Alignment2D.Rt:
          return VelnoLin.Tools.Types.Alignment2D.Rt;
        case Alignment2D.Rc:
          return VelnoLin.Tools.Types.Alignment2D.Rc;
        case Alignment2D.Rb:
          return VelnoLin.Tools.Types.Alignment2D.Rb;
        case Alignment2D.Node:
          return VelnoLin.Tools.Types.Alignment2D.Node;
        case Alignment2D.Co:
          return VelnoLin.Tools.Types.Alignment2D.Co;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    public static Alignment2D ToAppServiceDto(this VelnoLin.Tools.Types.Alignment2D that)
    {
      switch (that)
      {
        case VelnoLin.Tools.Types.Alignment2D.Lt:
          return Alignment2D.Lt;
        case VelnoLin.Tools.Types.Alignment2D.Lc:
          return Alignment2D.Lc;
        case VelnoLin.Tools.Types.Alignment2D.Lb:
          return Alignment2D.Lb;
        case VelnoLin.Tools.Types.Alignment2D.Ct:
          return Alignment2D.Ct;
        case VelnoLin.Tools.Types.Alignment2D.Cc:
          return Alignment2D.Cc;
        case VelnoLin.Tools.Types.Alignment2D.Cb:
          return Alignment2D.Cb;
        case VelnoLin.Tools.Types.Alignment2D.Rt:
          return Alignment2D.Rt;
        case VelnoLin.Tools.Types.Alignment2D.Rc:
          return Alignment2D.Rc;
        case VelnoLin.Tools.Types.Alignment2D.Rb:
          return Alignment2D.Rb;
        case VelnoLin.Tools.Types.Alignment2D.Node:
          return Alignment2D.Node;
        case VelnoLin.Tools.Types.Alignment2D.Co:
          return Alignment2D.Co;
        default:
          throw new ArgumentOutOfRangeException(nameof(that));
      }
    }

    /// <summary>
    /// Reference-type DTO to nullable WPF struct: null in gives null out.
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
    /// No null check is made here: a null input throws InvalidOperationException from Value, so
    /// callers must pass a value.
    /// </summary>
    public static Vector3D ToAppServiceDto(this System.Windows.Media.Media3D.Vector3D? that)
    {
      return new Vector3D(that.Value.X, that.Value.Y, that.Value.Z);
    }
  }
}
