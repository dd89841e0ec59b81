/*
 * Projects a 3D box onto a 2D rectangle by projecting its eight corners with the given matrix and
 * viewport, then taking the smallest and largest projected X and Y. The result is the axis-aligned
 * bounding rectangle of the projected box, not the box's exact outline. CornerPoints supplies the
 * corners, and InnerRadius returns half the shortest edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools
{
    public static class Rect3DExtensions
    {
        public static Rect Project(this Rect3D rect3D, Matrix3D matrix, Rect viewport)
        {
            var rect3DCornerPoints = rect3D.CornerPoints().Select(p => p.Project(matrix, viewport)).ToList();
            // CornerPoints always yields eight points, so index 0 exists; seeding min and max from
            // it lets the loop revisit that point harmlessly.
            var minX = rect3DCornerPoints[0].X;
            var maxX = minX;
            var minY = rect3DCornerPoints[0].Y;
            var maxY = minY;

            foreach (var point3D in rect3DCornerPoints)
            {
                if (point3D.X < minX) minX = point3D.X;
                if (point3D.Y < minY) minY = point3D.Y;

                if (point3D.X > maxX) maxX = point3D.X;
                if (point3D.Y > maxY) maxY = point3D.Y;
            }

            // Corners projecting to X values 10 and 40 and Y values 5 and 25 give Rect(10, 5, 30,
            // 20); width and height cannot be negative because max never falls below min.
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Gets all 8 corner points from the given <paramref name="rect3D"/>.
        /// </summary>
        public static IEnumerable<Point3D> CornerPoints(this Rect3D rect3D)
        {
            // Location plus each combination of 0 or the size on each axis gives all eight
            // corners.
            yield return rect3D.Location;
            yield return rect3D.Location + new Vector3D(rect3D.SizeX, 0, 0);
            yield return rect3D.Location + new Vector3D(0, rect3D.SizeY, 0);
            yield return rect3D.Location + new Vector3D(0, 0, rect3D.SizeZ);
            yield return rect3D.Location + new Vector3D(rect3D.SizeX, rect3D.SizeY, 0);
            yield return rect3D.Location + new Vector3D(rect3D.SizeX, 0, rect3D.SizeZ);
            yield return rect3D.Location + new Vector3D(0, rect3D.SizeY, rect3D.SizeZ);
            yield return rect3D.Location + new Vector3D(rect3D.SizeX, rect3D.SizeY, rect3D.SizeZ);
        }

        /// <summary>
        /// Gets the radius of a shere that would fit into the <paramref name="rect3D"/>.
        /// </summary>
        public static double InnerRadius(this Rect3D rect3D) => Math.Min(Math.Min(rect3D.SizeX, rect3D.SizeY), rect3D.SizeZ) / 2;
    }
}
