/*
 * Describes a scene's size as an axis-aligned box plus a radius, and finds where a plane cuts that
 * box. The size constructors center the box on the origin. The corner constructor keeps the given
 * position and gets its radius from CalculateAndSetRadius, which can be called again to refit the
 * radius for a rotation. GetIntersectionPointsWithPlane tests each box edge against the plane and
 * keeps only the hits that lie in the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public struct SceneExtent
    {
        /// <summary>
        /// a scene
        /// </summary>
        public static SceneExtent DefaultSceneExtent = new SceneExtent(15, 15, 15);

        public double Radius { get; private set; } 
        public Rect3D Box { get; private set; } 

        /// <summary>
        /// this() zero-initializes the struct so its auto-properties can be assigned in the
        /// constructor body.
        /// </summary>
        public SceneExtent(double sizeX, double sizeY, double sizeZ) : this()
        {
            // Example: sizes 10, 4, 6 give a box from (-5,-2,-3) spanning 10x4x6, with radius 2,
            // half the smallest side.
            Radius = Math.Min(sizeX, Math.Min(sizeY, sizeZ))/2;
            Box = new Rect3D(-sizeX/2, -sizeY/2, -sizeZ/2, sizeX, sizeY, sizeZ);
        }

        public SceneExtent(Point3D extendsMin, Point3D extendsMax) : this()
        {
            var range = extendsMax - extendsMin;
            Box = new Rect3D(extendsMin, new Size3D(range.X, range.Y, range.Z));
            // With zero rotation, the radius comes from the X and Z spans only, so a 10x4x6 box
            // gets radius 3 here, not the 2 the size constructor gives.
            CalculateAndSetRadius(default(Vector3D));
        }

        public void CalculateAndSetRadius(Vector3D rotation)
        {
            // Angles are in degrees, as AxisAngleRotation3D expects. The group applies Z, then Y,
            // then X, and the inverse of that group is what transforms the box points.
            var rotTransform = new Transform3DGroup
                                   {
                                       Children =
                                           {
                                               new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), rotation.Z)),
                                               new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), rotation.Y)),
                                               new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), rotation.X))
                                           }
                                   }.Inverse;
            // Inverse returns null when the matrix cannot be inverted.
            if (rotTransform == null)
            {
                throw new Exception("Could not invert the rotation matrix");
            }
            // The points are projected onto the X-Z plane by dropping Y, and their bounding
            // rectangle gives the two spans below.
            var pointList = Box.GetCornerPoints().Select(rotTransform.Transform).Select(icp => new Point(icp.X, icp.Z)).ToList();
            var left = pointList.Min(p => p.X);
            var top = pointList.Min(p => p.Y);
            var right = pointList.Max(p => p.X);
            var bottom = pointList.Max(p => p.Y);

            var sizeX = right - left;
            var sizeY = bottom - top;

            // Half the smaller span, so a circle of this radius fits inside the projected
            // rectangle.
            Radius = Math.Min(sizeX, sizeY)/2;
        }

        /// <summary>An extent of the given box whose radius the caller knows (e.g. its frame's radius).</summary>
        public SceneExtent(Rect3D box, double radius) : this()
        {
            Box = box;
            Radius = radius;
        }

        public SceneExtent(double sizeX, double sizeY) : this()
        {
            Radius = Math.Min(sizeX, sizeY) / 2;
            // The box is flat: its Z position and size are both 0.
            Box = new Rect3D(-sizeX / 2, -sizeY / 2, 0, sizeX, sizeY, 0);
        }

        public List<Point3D> GetIntersectionPointsWithPlane(OrientedPlane plane)
        {
            // The four start corners and their three edges each cover all 12 box edges. The
            // corners are taken from the box position and size.
            var p0 = new Point3D(Box.X, Box.Y, Box.Z);
            var p3 = new Point3D(Box.X, Box.Y + Box.SizeY, Box.Z + Box.SizeZ);
            var p5 = new Point3D(Box.X + Box.SizeX, Box.Y, Box.Z + Box.SizeZ);
            var p6 = new Point3D(Box.X + Box.SizeX, Box.Y + Box.SizeY, Box.Z);

            var result = new List<Point3D>();
            // Lambdas inside a struct cannot capture this, so the struct is copied into a local
            // for the containment test.
            var tmpThis = this;
            // A hit on an edge's infinite line but beyond the edge itself lies outside the box, so
            // this test keeps only points on the real edges.
            Func<Point3D, bool> inSide = d => tmpThis.Box.Contains(d);

            try
            {
                AddCornerPoint(p0, new Vector3D(0, 0, Box.SizeZ), plane, result, inSide);
                AddCornerPoint(p0, new Vector3D(0, Box.SizeY, 0), plane, result, inSide);
                AddCornerPoint(p0, new Vector3D(Box.SizeX, 0, 0), plane, result, inSide);

                AddCornerPoint(p3, new Vector3D(0, 0, -Box.SizeZ), plane, result, inSide);
                AddCornerPoint(p3, new Vector3D(0, -Box.SizeY, 0), plane, result, inSide);
                AddCornerPoint(p3, new Vector3D(Box.SizeX, 0, 0), plane, result, inSide);

                AddCornerPoint(p5, new Vector3D(0, 0, -Box.SizeZ), plane, result, inSide);
                AddCornerPoint(p5, new Vector3D(0, Box.SizeY, 0), plane, result, inSide);
                AddCornerPoint(p5, new Vector3D(-Box.SizeX, 0, 0), plane, result, inSide);

                AddCornerPoint(p6, new Vector3D(0, 0, Box.SizeZ), plane, result, inSide);
                AddCornerPoint(p6, new Vector3D(0, -Box.SizeY, 0), plane, result, inSide);
                AddCornerPoint(p6, new Vector3D(-Box.SizeX, 0, 0), plane, result, inSide);

                return result;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                // Logs, then rethrows the same exception with its original stack trace.
                throw;
            }
        }

        private static void AddCornerPoint(Point3D rayPoint, Vector3D rayDir, OrientedPlane plane,ICollection<Point3D> cornerPoints, Func<Point3D, bool> inSide)
        {
            double d;
            Point3D ip;
            if (Intersectiond.RayPlane(rayPoint, rayDir, plane.P, plane.DirN, out ip, out d))
            {
                if (inSide(ip))
                {
                    cornerPoints.Add(ip);
                }
            }
        }

        private static void AddCornerPoint(Point3D planePoint1, Vector3D planeNormal1, Point3D planePoint2, Vector3D planeNormal2, ICollection<Point3D> cornerPoints, Func<Point3D, bool> inSide)
        {
            Point3D spos;
            Vector3D ddir;
            if (Intersectiond.PlanePlane(planePoint1, planeNormal1, planePoint2, planeNormal2, out spos, out ddir))
            {
                if (inSide(spos))
                {
                    cornerPoints.Add(new Point3D(spos.X, spos.Y, spos.Z));
                }
            }
        }
    }

    /// <summary>
    /// Immutable pair of a start point and a direction.
    /// </summary>
    public struct SimpleRay3D
    {
        public readonly Point3D Point;
        public readonly Vector3D Direction;

        public SimpleRay3D(Point3D point, Vector3D direction)
        {
            Point = point;
            Direction = direction;
        }
    }
}
