using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Maps points between projection space and a viewport: a view-projection matrix takes a point
    /// to normalized coordinates (X and Y from -1 to 1, Y up; Z as the matrix gives it), which the
    /// viewport then spans from its top left corner, Y down.
    /// </summary>
    public static class Point3DExtensions
    {
        /// <summary>
        /// Projects <paramref name="point"/> with <paramref name="matrix"/> into <paramref name="viewport"/>;
        /// Z is the projected depth.
        /// </summary>
        /// <summary>A point is valid when none of its coordinates is NaN or infinite.</summary>
        public static bool IsValid(this Point3D point)
        {
            return IsFinite(point.X) && IsFinite(point.Y) && IsFinite(point.Z);
        }

        /// <summary>A point is valid when none of its coordinates is NaN or infinite.</summary>
        public static bool IsValid(this Point point)
        {
            return IsFinite(point.X) && IsFinite(point.Y);
        }

        private static bool IsFinite(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public static Point3D Project(this Point3D point, Matrix3D matrix, Rect viewport)
        {
            var normalized = matrix.Transform(point);
            return new Point3D(
                viewport.X + (normalized.X + 1) * viewport.Width / 2,
                viewport.Y + (1 - normalized.Y) * viewport.Height / 2,
                normalized.Z);
        }

        /// <summary>
        /// The reverse of <see cref="Project"/>: a viewport point with its depth back to projection space.
        /// </summary>
        public static Point3D Unproject(this Point3D point, Matrix3D matrix, Rect viewport)
        {
            var normalized = new Point3D(
                (point.X - viewport.X) * 2 / viewport.Width - 1,
                1 - (point.Y - viewport.Y) * 2 / viewport.Height,
                point.Z);
            var inverse = matrix;
            inverse.Invert();
            return inverse.Transform(normalized);
        }
    }
}
