using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Extensions
{
    public static class ISplineComputationExtensions
    {
        /// <summary>
        /// Creates a closed contour around a normals and points of a spline computation.
        /// </summary>
        /// <param name="splineComputation">The given spline computation.</param>
        /// <param name="roiPos">The start point to compute the contour.</param>
        /// <returns>Contour points.</returns>
        public static IEnumerable<Point3D> CreateFreehandAnnotationPoints(this ISplineComputation splineComputation, Point3D roiPos)
        {
            return CreateFreehandAnnotationPoints(splineComputation, roiPos, FREE_HAND_WIDTH, FREE_HAND_HALF_HEIGHT);
        }

        /// <summary>
        /// Creates a closed rectangle around a normals and points of a spline computation.
        /// </summary>
        /// <param name="splineComputation">The given spline computation.</param>
        /// <param name="roiPos">The start point to compute the rectangle.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="halfHeight">Half height of the rectangle.</param>
        /// <returns>Rectangle points.</returns>
        public static IEnumerable<Point3D> CreateFreehandAnnotationPoints(this ISplineComputation splineComputation, Point3D roiPos, int width, int halfHeight)
        {
            // With length 200 and X = -50, the parameter is -0.25 + 0.5 = 0.25. Values outside
            // 0..1 are clamped to the spline ends.
            double paramX = RoiCoordToSplineParam(roiPos.X, splineComputation.Length).Clamp(0.0, 1.0);

            IList<Point3D> points = splineComputation.SampledPoints;
            IList<Vector3D> normals = splineComputation.SampledNormals;

            int numPoints = points.Count;
            // When paramX is 1.0, index equals numPoints; this is still valid because end is
            // capped at numPoints and the loop never reaches index itself.
            int index = (int)(paramX * numPoints);

            // With 400 points, index 100 and width 50, this covers samples 50 to 149, which is 100
            // points. Near an end the window shrinks instead of shifting.
            int start = Math.Max(index - width, 0);
            int end = Math.Min(index + width, numPoints);
            // If there are no sampled points, or width is 0 or less, end does not exceed start and
            // the assertion fires.
            Assertion.IsTrue(end > start, "end is smaller than start, should not happened.");

            Point3D[] pieceOfSpline = new Point3D[end - start];
            for (int i = 0; i < pieceOfSpline.Length; i++)
            {
                int pointIndex = start + i;
                // SampledNormals must have at least as many entries as SampledPoints.
                pieceOfSpline[i] = points[pointIndex] + normals[pointIndex] * roiPos.Y;
            }

            List<Point3D> freehandAnnotationPoints = pieceOfSpline
                .Select(p => new Point3D(p.X, p.Y, roiPos.Z + halfHeight)).ToList();

            // The lower edge is added in reverse, so the outline goes round without crossing
            // itself.
            freehandAnnotationPoints.AddRange(Enumerable.Reverse(pieceOfSpline)
                .Select(p => new Point3D(p.X, p.Y, roiPos.Z - halfHeight)));

            // Repeating the first point closes the polygon, so the result has 2 * (end - start) +
            // 1 points.
            freehandAnnotationPoints.Add(freehandAnnotationPoints[0]); // Close polygon
            return freehandAnnotationPoints;
        }

        /// <summary>
        /// Creates points for a polygon that follows the calculated spline hull of a spline computation.
        /// This is helpful if the spline hull has to be visualized. The polygon is closed (the first point equals the last point).
        /// </summary>
        /// <param name="splineComputation">The given spline computation.</param>
        /// <param name="halfThickness">Half thickness of the spline hull.</param>
        /// <param name="level">The Z level of all points.</param>
        /// <returns>Points of a polygon that follows the hull of the spline.</returns>
        public static IList<Point3D> CreatePointsForSplineHull(this ISplineComputation splineComputation, double halfThickness, double level)
        {
            IList<Point3D> points = splineComputation.SampledPoints;
            IList<Vector3D> normals = splineComputation.SampledNormals;
            var count = points.Count;
            var upperLine = new Point3D[count];
            var center = new Point3D[count];
            var lowerLine = new Point3D[count];
            for (int i = 0; i < count; i++)
            {
                upperLine[i] = points[i] + normals[i] * halfThickness;
                // Point3D is a struct, so setting Z on the array element changes the stored copy
                // directly.
                upperLine[i].Z = level;
            }

            for (int i = 0; i < count; i++)
            {
                center[i] = points[i];
                center[i].Z = level;
            }

            for (int i = 0; i < count; i++)
            {
                lowerLine[i] = points[i] + normals[i] * -halfThickness;
                lowerLine[i].Z = level;
            }

            var hull = new List<Point3D>() { center[0] };
            hull.AddRange(upperLine);
            hull.AddRange(Enumerable.Reverse(center));
            hull.AddRange(lowerLine);
            hull.Add(center.Last());
            return hull;
        }

        /// <summary>
        /// Converts the 2D coordinate to a spline parameter
        /// </summary>
        /// <remarks>
        /// The X value of every contour point is around the middle of the spline length. We corrected it by half of the spline half and use this value to find the point on the spline.
        /// </remarks>
        /// <param name="roiCoordX">The X value of the contour.</param>
        /// <param name="length">Overall spline length off the spline computation.</param>
        /// <returns>Spline parameter</returns>
        private static double RoiCoordToSplineParam(double roiCoordX, double length)
        {
            // An X of 0 maps to the middle of the spline (0.5), and ±length/2 maps to its ends. A
            // length of 0 produces infinity or NaN.
            return (roiCoordX / length) + 0.5;
        }

        /// <summary>
        /// Clamps value to given min and max.
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="value">Value</param>
        /// <param name="min">Minimum of value</param>
        /// <param name="max">Maximum of value</param>
        /// <returns>Clamped value</returns>
        private static T Clamp<T>(this T value, T min, T max) where T : System.IComparable<T>
        {
            T result = value;
            // If min is greater than max, the min check runs second and wins.
            if (value.CompareTo(max) > 0)
            {
                result = max;
            }

            if (value.CompareTo(min) < 0)
            {
                result = min;
            }

            return result;
        }

        private const int FREE_HAND_WIDTH = 50;

        private const int FREE_HAND_HALF_HEIGHT = 20;
    }
}
