using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The region of a volume that a panorama shows: a slab of the given thickness and height (mm)
    /// that follows the spline, standing along Up, optionally shifted by SplineRoiOffset along the
    /// curve's normal. A region never changes; the Change* methods return a new one.
    /// </summary>
    public sealed class PanoramaRegion : ICloneable
    {
        public PanoramaRegion(Vector3D up, double thickness, double height, FenterixSpline spline)
            : this(up, thickness, height, spline, 0)
        {
        }

        public PanoramaRegion(Vector3D up, double thickness, double height, FenterixSpline spline, double splineRoiOffset)
        {
            Up = up;
            Thickness = thickness;
            Height = height;
            Spline = spline;
            SplineRoiOffset = splineRoiOffset;
        }

        public Vector3D Up { get; }

        public double Thickness { get; }

        public double Height { get; }

        public FenterixSpline Spline { get; }

        public double SplineRoiOffset { get; }

        public PanoramaRegion ChangeSplineThickness(double thickness)
        {
            return new PanoramaRegion(Up, thickness, Height, Spline, SplineRoiOffset);
        }

        public PanoramaRegion ChangeSplineTranslation(Vector translationXY)
        {
            return new PanoramaRegion(Up, Thickness, Height, Spline.ChangeTranslation(translationXY), SplineRoiOffset);
        }

        public PanoramaRegion Clone()
        {
            return new PanoramaRegion(Up, Thickness, Height, Spline, SplineRoiOffset);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override bool Equals(object obj)
        {
            return obj is PanoramaRegion other
                   && Up.Equals(other.Up)
                   && Thickness.Equals(other.Thickness)
                   && Height.Equals(other.Height)
                   && SplineRoiOffset.Equals(other.SplineRoiOffset)
                   && Equals(Spline, other.Spline);
        }

        public override int GetHashCode()
        {
            return Thickness.GetHashCode() ^ Height.GetHashCode() ^ (Spline?.GetHashCode() ?? 0);
        }
    }
}
