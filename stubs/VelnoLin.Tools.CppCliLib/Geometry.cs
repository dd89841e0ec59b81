// Stand-in for the geometry helpers of the native C++/CLI library VelnoLin.Tools.CppCliLib.
// What it does for real: rays, intersections (ray/plane, ray/axis-aligned box, plane/plane, segment/segment),
// point distances, and polygons and triangle meshes that hold their vertices and faces and answer
// extents and ray hits. What not: the native vertex and index buffers behind NativeObject (null here), so the
// Direct3D renderer that takes them draws nothing.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>A ray from Start through End; points on it are Start + t * Direction.</summary>
    public class Ray
    {
        public Point3D Start { get; set; }

        public Point3D End { get; set; }

        /// <summary>End - Start (not normalised).</summary>
        public Vector3D Direction => End - Start;

        /// <summary>The ray with both of its points transformed.</summary>
        public static Ray Transform(Ray ray, Matrix3D matrix)
        {
            return new Ray { Start = matrix.Transform(ray.Start), End = matrix.Transform(ray.End) };
        }
    }

    public static class Intersectiond
    {
        private const double Epsilon = 1e-12;

        /// <summary>
        /// Intersects the line rayPoint + t * rayDir (t of any sign) with a plane; false when they are parallel.
        /// </summary>
        public static bool RayPlane(Point3D rayPoint, Vector3D rayDir, Point3D planePoint, Vector3D planeNormal, out Point3D intersection, out double t)
        {
            var denominator = Vector3D.DotProduct(rayDir, planeNormal);
            if (Math.Abs(denominator) < Epsilon)
            {
                intersection = new Point3D(double.NaN, double.NaN, double.NaN);
                t = double.NaN;
                return false;
            }
            t = Vector3D.DotProduct(planePoint - rayPoint, planeNormal) / denominator;
            intersection = rayPoint + t * rayDir;
            return true;
        }

        /// <summary>
        /// Intersects the ray (t >= 0) with the box [min, max]; adds the parameters of the hits, nearest first, to
        /// intersections (when given) and returns their count: 2 when the ray enters and leaves the box, 1 when it
        /// starts inside, 0 when it misses.
        /// </summary>
        public static int RayAABox(Ray ray, Point3D min, Point3D max, IList<double> intersections)
        {
            var start = ray.Start;
            var dir = ray.Direction;
            var tNear = double.NegativeInfinity;
            var tFar = double.PositiveInfinity;
            double[] s = { start.X, start.Y, start.Z }, d = { dir.X, dir.Y, dir.Z }, lo = { min.X, min.Y, min.Z }, hi = { max.X, max.Y, max.Z };
            for (var axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < Epsilon)
                {
                    if (s[axis] < lo[axis] || s[axis] > hi[axis])
                        return 0;
                    continue;
                }
                var t1 = (lo[axis] - s[axis]) / d[axis];
                var t2 = (hi[axis] - s[axis]) / d[axis];
                tNear = Math.Max(tNear, Math.Min(t1, t2));
                tFar = Math.Min(tFar, Math.Max(t1, t2));
            }
            if (tNear > tFar || tFar < 0)
                return 0;
            var hits = tNear >= 0 ? new[] { tNear, tFar } : new[] { tFar };
            if (intersections != null)
                foreach (var t in hits)
                    intersections.Add(t);
            return hits.Length;
        }

        /// <summary>
        /// The line where two planes meet: the point of it nearest the origin and its unit direction (n1 x n2);
        /// false when the planes are parallel.
        /// </summary>
        public static bool PlanePlane(Point3D point1, Vector3D normal1, Point3D point2, Vector3D normal2, out Point3D linePoint, out Vector3D lineDirection)
        {
            lineDirection = Vector3D.CrossProduct(normal1, normal2);
            var lengthSquared = lineDirection.LengthSquared;
            if (lengthSquared < Epsilon)
            {
                linePoint = new Point3D(double.NaN, double.NaN, double.NaN);
                return false;
            }
            var d1 = Vector3D.DotProduct((Vector3D)point1, normal1);
            var d2 = Vector3D.DotProduct((Vector3D)point2, normal2);
            linePoint = (Point3D)(Vector3D.CrossProduct(d1 * normal2 - d2 * normal1, lineDirection) / lengthSquared);
            lineDirection.Normalize();
            return true;
        }

        /// <summary>The shortest distance between the segments a0-a1 and b0-b1.</summary>
        public static double DistanceLineSegmentToLineSegment(Point3D a0, Point3D a1, Point3D b0, Point3D b1)
        {
            var u = a1 - a0;
            var v = b1 - b0;
            var w = a0 - b0;
            double a = Vector3D.DotProduct(u, u), b = Vector3D.DotProduct(u, v), c = Vector3D.DotProduct(v, v);
            double d = Vector3D.DotProduct(u, w), e = Vector3D.DotProduct(v, w);
            var denominator = a * c - b * b;
            double sN, sD = denominator, tN, tD = denominator;
            if (denominator < Epsilon)
            {
                sN = 0;
                sD = 1;
                tN = e;
                tD = c;
            }
            else
            {
                sN = b * e - c * d;
                tN = a * e - b * d;
                if (sN < 0)
                {
                    sN = 0;
                    tN = e;
                    tD = c;
                }
                else if (sN > sD)
                {
                    sN = sD;
                    tN = e + b;
                    tD = c;
                }
            }
            if (tN < 0)
            {
                tN = 0;
                sN = -d < 0 ? 0 : -d > a ? sD : -d;
                sD = -d < 0 || -d > a ? sD : a;
            }
            else if (tN > tD)
            {
                tN = tD;
                var bd = -d + b;
                sN = bd < 0 ? 0 : bd > a ? sD : bd;
                sD = bd < 0 || bd > a ? sD : a;
            }
            var sc = Math.Abs(sN) < Epsilon ? 0 : sN / sD;
            var tc = Math.Abs(tN) < Epsilon ? 0 : tN / tD;
            return (w + sc * u - tc * v).Length;
        }

        /// <summary>Möller-Trumbore: the ray parameter where Start + t * Direction meets the triangle, or NaN.</summary>
        internal static double RayTriangle(Ray ray, Point3D p0, Point3D p1, Point3D p2)
        {
            var dir = ray.Direction;
            var e1 = p1 - p0;
            var e2 = p2 - p0;
            var p = Vector3D.CrossProduct(dir, e2);
            var det = Vector3D.DotProduct(e1, p);
            if (Math.Abs(det) < Epsilon)
                return double.NaN;
            var s = ray.Start - p0;
            var u = Vector3D.DotProduct(s, p) / det;
            if (u < 0 || u > 1)
                return double.NaN;
            var q = Vector3D.CrossProduct(s, e1);
            var v = Vector3D.DotProduct(dir, q) / det;
            if (v < 0 || u + v > 1)
                return double.NaN;
            var t = Vector3D.DotProduct(e2, q) / det;
            return t >= 0 ? t : double.NaN;
        }
    }

    public static class DistanceComputation
    {
        /// <summary>The signed distance of point from the plane, positive on the side the normal points to.</summary>
        public static double PointPlane3D(Point3D point, Point3D planePoint, Vector3D planeNormal)
        {
            var length = planeNormal.Length;
            return length > 0 ? Vector3D.DotProduct(point - planePoint, planeNormal) / length : (point - planePoint).Length;
        }

        /// <summary>The distance of point from the segment p0-p1; lambda is where the nearest point lies (0 at p0, 1 at p1).</summary>
        public static double PointLineSegment2D(Point point, Point p0, Point p1, out double lambda)
        {
            var segment = p1 - p0;
            var lengthSquared = segment.LengthSquared;
            lambda = lengthSquared > 0 ? Math.Max(0, Math.Min(1, Vector.Multiply(point - p0, segment) / lengthSquared)) : 0;
            return (point - (p0 + lambda * segment)).Length;
        }
    }

    /// <summary>A planar polygon (a fan from vertex 0) with its bounding box.</summary>
    public class PolygonCliFloat
    {
        private readonly List<Point3D> _vertices = new List<Point3D>();

        public Point3D ExtendsMin { get; private set; }

        public Point3D ExtendsMax { get; private set; }

        public void AddVertex(Point3D vertex) => _vertices.Add(vertex);

        public Point3D GetVertex(int index) => _vertices[index];

        public int GetNumVertices() => _vertices.Count;

        /// <summary>Sets ExtendsMin and ExtendsMax to the bounding box of the vertices.</summary>
        public void ComputeExtends()
        {
            Extents.Of(_vertices, out var min, out var max);
            ExtendsMin = min;
            ExtendsMax = max;
        }

        /// <summary>The index of the fan triangle that the ray hits first, or -1.</summary>
        public int IntersectionByRay(Ray ray)
        {
            var best = -1;
            var bestT = double.MaxValue;
            for (var i = 1; i + 1 < _vertices.Count; i++)
            {
                var t = Intersectiond.RayTriangle(ray, _vertices[0], _vertices[i], _vertices[i + 1]);
                if (t < bestT)
                {
                    bestT = t;
                    best = i - 1;
                }
            }
            return best;
        }
    }

    /// <summary>A set of line segments, drawn by the render engine.</summary>
    public class LineSetCLI
    {
    }

    /// <summary>A triangle mesh as the renderer and the hit tests see it.</summary>
    public interface ITriangleMeshCli
    {
        Point3D ExtendsMin { get; }

        Point3D ExtendsMax { get; }

        /// <summary>The index of the face that the ray hits first, or -1.</summary>
        int IntersectionByRay(Ray ray);
    }

    /// <summary>A triangle mesh whose vertices carry a position and a normal.</summary>
    public class TriangleMeshPosNormalFloatCli : ITriangleMeshCli
    {
        private readonly List<Point3D> _positions = new List<Point3D>();
        private readonly List<Vector3D> _normals = new List<Vector3D>();
        private readonly List<int> _faces = new List<int>();

        public Point3D ExtendsMin { get; private set; }

        public Point3D ExtendsMax { get; private set; }

        /// <summary>No native mesh stands behind this stand-in.</summary>
        public unsafe void* NativeObject => null;

        public int AddVertex(Point3D position, Vector3D normal)
        {
            _positions.Add(position);
            _normals.Add(normal);
            return _positions.Count - 1;
        }

        public void CreateFace(int v0, int v1, int v2)
        {
            if (Math.Max(v0, Math.Max(v1, v2)) >= _positions.Count || Math.Min(v0, Math.Min(v1, v2)) < 0)
                throw new ArgumentOutOfRangeException(nameof(v0), "a face must use added vertices");
            _faces.Add(v0);
            _faces.Add(v1);
            _faces.Add(v2);
        }

        /// <summary>Finishes the mesh after its vertices and faces were added: computes its extents.</summary>
        public void CreateVertexIndices()
        {
            Extents.Of(_positions, out var min, out var max);
            ExtendsMin = min;
            ExtendsMax = max;
        }

        public int IntersectionByRay(Ray ray)
        {
            var best = -1;
            var bestT = double.MaxValue;
            for (var f = 0; f + 2 < _faces.Count; f += 3)
            {
                var t = Intersectiond.RayTriangle(ray, _positions[_faces[f]], _positions[_faces[f + 1]], _positions[_faces[f + 2]]);
                if (t < bestT)
                {
                    bestT = t;
                    best = f / 3;
                }
            }
            return best;
        }
    }

    /// <summary>A triangle mesh whose vertices also carry texture coordinates.</summary>
    public class TriangleMeshPosNormalTexFloatCli
    {
        /// <summary>No native mesh stands behind this stand-in.</summary>
        public unsafe void* NativeObject => null;
    }

    internal static class Extents
    {
        public static void Of(IList<Point3D> points, out Point3D min, out Point3D max)
        {
            min = points.Count > 0 ? points[0] : new Point3D();
            max = min;
            foreach (var p in points)
            {
                min = new Point3D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
                max = new Point3D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
            }
        }
    }
}
