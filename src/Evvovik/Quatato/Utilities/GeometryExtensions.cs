/*
 * Extension methods for WPF geometry types: one replaces the translation of a 3D matrix, one finds
 * the axis-aligned bounding rectangle of 2D points, and one lists the eight corners of a 3D box.
 * The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// Matrix3D is a struct passed by value, so the caller's matrix is untouched; the returned
        /// copy keeps its rotation and scale and takes the point as its offset.
        /// </summary>
        public static Matrix3D ChangeMatrixOffset(this Matrix3D matrix, Point3D offset)
        {
            matrix.OffsetX = offset.X;
            matrix.OffsetY = offset.Y;
            matrix.OffsetZ = offset.Z;
            return matrix;
        }

        public static Rect GetBoundingRect(this IEnumerable<Point> points)
        {
            // Extremes start inverted, so the first point sets all four; an empty sequence leaves
            // them at these start values. E.g. points (1,5) and (3,2) give a Rect from (1,2) to
            // (3,5), width 2 and height 3.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            foreach (var point in points)
            {
                minX = Math.Min(point.X, minX);
                maxX = Math.Max(point.X, maxX);
                minY = Math.Min(point.Y, minY);
                maxY = Math.Max(point.Y, maxY);
            }
            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        public static IList<Point3D> GetCornerPoints(this Rect3D box)
        {
            // Corner i adds SizeX if bit 0 of i is set, SizeY if bit 1 is set and SizeZ if bit 2
            // is set, so index 0 is Location and index 7 is the far corner.
            return new[]
                {
                    box.Location,
                    box.Location + new Vector3D(box.SizeX, 0, 0),
                    box.Location + new Vector3D(0, box.SizeY, 0),
                    box.Location + new Vector3D(box.SizeX, box.SizeY, 0),
                    box.Location + new Vector3D(0, 0, box.SizeZ),
                    box.Location + new Vector3D(box.SizeX, 0, box.SizeZ),
                    box.Location + new Vector3D(0, box.SizeY, box.SizeZ),
                    box.Location + new Vector3D(box.SizeX, box.SizeY, box.SizeZ)
                };
        }
    }
}
