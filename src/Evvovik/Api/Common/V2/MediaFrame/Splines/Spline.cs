using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.MediaFrame.Splines
{
  /// <summary>
  /// The panorama curve of a volume: the thickness and height of the layer along it and its length.
  /// </summary>
  public class Spline
  {
    public Spline(double thickness, double height, double length)
    {
      this.Thickness = thickness;
      this.Height = height;
      this.Length = length;
    }

    public double Thickness { get; private set; }
    public double Height { get; private set; }
    public double Length { get; private set; }
  }

  /// <summary>
  /// The splines of one media; empty when it has none.
  /// </summary>
  public class SplinesForMedia
  {
    public SplinesForMedia(IReadOnlyCollection<Spline> splines)
    {
      this.Splines = splines;
    }

    public IReadOnlyCollection<Spline> Splines { get; private set; }
  }

  /// <summary>
  /// A position relative to a spline: along it, across it and in height.
  /// </summary>
  public class SplinePosition
  {
    public SplinePosition(double xOffset, double yOffset, double zOffset)
    {
      this.XOffset = xOffset;
      this.YOffset = yOffset;
      this.ZOffset = zOffset;
    }

    public double XOffset { get; private set; }
    public double YOffset { get; private set; }
    public double ZOffset { get; private set; }
  }

  public interface ISplineAdapter
  {
    SplinesForMedia GetSplines(System.Guid media);

    /// <summary>
    /// Throws when the media has no spline.
    /// </summary>
    SplinePosition GetSplinePosition(System.Guid media, System.Windows.Media.Media3D.Point3D positionInVolume);
  }
}
