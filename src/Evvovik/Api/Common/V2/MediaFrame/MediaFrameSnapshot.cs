using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.MediaFrame
{
  /// <summary>
  /// The state of a media frame at one moment: which frame it was taken from, its size in
  /// millimetres, panning, contrast, brightness, gamma, the media it shows and the resolution in
  /// millimetres per pixel. A snapshot does not change; the derived snapshots add what their kind
  /// of frame shows.
  /// </summary>
  public abstract class MediaFrameSnapshot
  {
    protected MediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution)
    {
      this.ReferencedFrame = referencedFrame;
      this.FrameSize = frameSize;
      this.Panning = panning;
      this.Contrast = contrast;
      this.Brightness = brightness;
      this.Gamma = gamma;
      this.MediaRootGuid = mediaRootGuid;
      this.Resolution = resolution;
    }

    public Guid ReferencedFrame { get; private set; }
    public Size FrameSize { get; private set; }
    public Vector Panning { get; private set; }
    public double Contrast { get; private set; }
    public double Brightness { get; private set; }
    public double Gamma { get; private set; }
    public Guid MediaRootGuid { get; private set; }
    public double Resolution { get; private set; }
  }

  public class RasterImageMediaFrameSnapshot : MediaFrameSnapshot
  {
    public RasterImageMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
    }
  }

  public class PanoramaMediaFrameSnapshot : MediaFrameSnapshot
  {
    public PanoramaMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
    }
  }

  /// <summary>
  /// A frame of a kind that the API does not describe; it cannot be turned back into a frame.
  /// </summary>
  public class UnknownMediaFrameSnapshot : MediaFrameSnapshot
  {
    public UnknownMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
    }
  }

  public class Vol3DMediaFrameSnapshot : MediaFrameSnapshot
  {
    public Vol3DMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution, double meshOpacity, Rotation rotation)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
      this.MeshOpacity = meshOpacity;
      this.Rotation = rotation;
    }

    public double MeshOpacity { get; private set; }
    public Rotation Rotation { get; private set; }
  }

  public class VolSliceMediaFrameSnapshot : MediaFrameSnapshot
  {
    public VolSliceMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution, Slice slice, SliceOrientationForVolSliceMediaFrame sliceOrientation)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
      this.Slice = slice;
      this.SliceOrientation = sliceOrientation;
    }

    public Slice Slice { get; private set; }
    public SliceOrientationForVolSliceMediaFrame SliceOrientation { get; private set; }
  }

  public class ThickSliceMediaFrameSnapshot : MediaFrameSnapshot
  {
    public ThickSliceMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution, SliceOrientationForThickSliceMediaFrame sliceOrientation, double thickness)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
      this.SliceOrientation = sliceOrientation;
      this.Thickness = thickness;
    }

    public SliceOrientationForThickSliceMediaFrame SliceOrientation { get; private set; }
    public double Thickness { get; private set; }
  }

  public class CurvedSliceMediaFrameSnapshot : MediaFrameSnapshot
  {
    public CurvedSliceMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, double resolution, SliceOrientationForCurvedSliceMediaFrame sliceOrientation, Splines.SplinePosition splinePosition)
      : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, resolution)
    {
      this.SliceOrientation = sliceOrientation;
      this.SplinePosition = splinePosition;
    }

    public SliceOrientationForCurvedSliceMediaFrame SliceOrientation { get; private set; }
    public Splines.SplinePosition SplinePosition { get; private set; }
  }
}
