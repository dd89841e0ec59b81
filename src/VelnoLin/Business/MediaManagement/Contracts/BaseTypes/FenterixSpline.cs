using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The control points of a panorama curve, with a rotation around the z axis (in degrees) and a
    /// translation in the xy plane that place the curve in the volume. A spline never changes.
    /// </summary>
    public sealed class FenterixSpline
    {
        public FenterixSpline(IEnumerable<Point3D> controlPoints)
            : this(controlPoints, 0, new Vector(0, 0))
        {
        }

        public FenterixSpline(IEnumerable<Point3D> controlPoints, double rotationZ, Vector translationXY)
        {
            ControlPoints = controlPoints.ToList().AsReadOnly();
            RotationZ = rotationZ;
            TranslationXY = translationXY;
        }

        /// <summary>
        /// The points as given, before rotation and translation.
        /// </summary>
        public IReadOnlyList<Point3D> ControlPoints { get; }

        /// <summary>
        /// Rotation around the z axis through the origin, in degrees.
        /// </summary>
        public double RotationZ { get; }

        public Vector TranslationXY { get; }

        /// <summary>
        /// The control points rotated by <see cref="RotationZ"/> around the z axis, then moved by
        /// <see cref="TranslationXY"/>; z stays as it is.
        /// </summary>
        public IEnumerable<Point3D> TransformedControlPoints
        {
            get
            {
                var angle = RotationZ * Math.PI / 180.0;
                var cos = Math.Cos(angle);
                var sin = Math.Sin(angle);
                return ControlPoints.Select(p => new Point3D(
                    p.X * cos - p.Y * sin + TranslationXY.X,
                    p.X * sin + p.Y * cos + TranslationXY.Y,
                    p.Z)).ToList();
            }
        }

        public FenterixSpline ChangeTranslation(Vector translationXY)
        {
            return new FenterixSpline(ControlPoints, RotationZ, translationXY);
        }

        public override bool Equals(object obj)
        {
            return obj is FenterixSpline other
                   && RotationZ.Equals(other.RotationZ)
                   && TranslationXY.Equals(other.TranslationXY)
                   && ControlPoints.SequenceEqual(other.ControlPoints);
        }

        public override int GetHashCode()
        {
            return ControlPoints.Count ^ RotationZ.GetHashCode() ^ TranslationXY.GetHashCode();
        }
    }
}
