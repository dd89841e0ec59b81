// Stand-in for the spline types of the native C++/CLI library VelnoLin.Tools.CppCliLib.
// What it does for real: a uniform Catmull-Rom curve through its control points (the end
// points doubled), parametrised by arc length: u = 0 is the first control point, u = 1 the last, and u = 0.5
// lies half the curve length along it. The normal at u is the unit vector up x tangent (in the plane of the
// curve when "up" is its normal). Lengths, points, normals, equally spaced samples and the closest point are
// computed from a dense polyline of the curve. What not: the native library's own sampling tolerances.
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>Thrown when no closest point on a spline can be found (the spline has no extent).</summary>
    public class ClosestPointException : Exception
    {
        public ClosestPointException(string message) : base(message)
        {
        }
    }

    /// <summary>A curve in 3D, parametrised by arc length over [0, 1].</summary>
    public abstract class SplineBase
    {
        /// <summary>Polyline steps between two control points.</summary>
        private const int StepsPerSegment = 32;

        private readonly List<Point3D> _polyline = new List<Point3D>();
        private readonly List<double> _arcLength = new List<double>();
        private readonly Vector3D _up;
        private Point3D[] _builtFrom;

        protected SplineBase(IList<Point3D> controlPoints, Vector3D up)
        {
            ControlPoints = controlPoints ?? throw new ArgumentNullException(nameof(controlPoints));
            _up = up;
            SampledPoints = new List<Point3D>();
            SampledNormals = new List<Vector3D>();
        }

        /// <summary>The points the curve runs through; the list given to the constructor, read on every use.</summary>
        public IList<Point3D> ControlPoints { get; }

        /// <summary>Points at equal distances along the curve, set by ComputeSampledPointsAndNormals.</summary>
        public IList<Point3D> SampledPoints { get; private set; }

        /// <summary>The normals at SampledPoints.</summary>
        public IList<Vector3D> SampledNormals { get; private set; }

        /// <summary>The position on the segment from control point i to i+1 at local parameter t in [0, 1].</summary>
        protected abstract Point3D Evaluate(int i, double t);

        public double GetLength()
        {
            Build();
            return _arcLength.Count == 0 ? 0 : _arcLength[_arcLength.Count - 1];
        }

        /// <summary>The point at arc-length fraction u (clamped to [0, 1]).</summary>
        public Point3D GetPoint(double u)
        {
            Build();
            if (_polyline.Count == 0)
                return new Point3D();
            Locate(u, out var i, out var f);
            return i + 1 < _polyline.Count ? _polyline[i] + (_polyline[i + 1] - _polyline[i]) * f : _polyline[i];
        }

        /// <summary>The unit normal (up x tangent) at arc-length fraction u; zero where the curve has no direction.</summary>
        public Vector3D GetNormal(double u)
        {
            Build();
            if (_polyline.Count < 2)
                return new Vector3D();
            Locate(u, out var i, out _);
            if (i + 1 >= _polyline.Count)
                i = _polyline.Count - 2;
            var normal = Vector3D.CrossProduct(_up, _polyline[i + 1] - _polyline[i]);
            if (normal.Length > 0)
                normal.Normalize();
            return normal;
        }

        /// <summary>The point of the curve closest to point, and its arc-length fraction.</summary>
        public Point3D GetClosestPoint(Point3D point, out double u)
        {
            Build();
            var length = GetLength();
            if (_polyline.Count < 2 || !(length > 0))
                throw new ClosestPointException("the spline has no extent");
            var best = double.MaxValue;
            var bestPoint = _polyline[0];
            var bestArc = 0.0;
            for (var i = 0; i + 1 < _polyline.Count; i++)
            {
                var a = _polyline[i];
                var ab = _polyline[i + 1] - a;
                var ab2 = ab.LengthSquared;
                var f = ab2 > 0 ? Math.Max(0, Math.Min(1, Vector3D.DotProduct(point - a, ab) / ab2)) : 0;
                var candidate = a + ab * f;
                var d = (point - candidate).LengthSquared;
                if (d < best)
                {
                    best = d;
                    bestPoint = candidate;
                    bestArc = _arcLength[i] + f * (_arcLength[i + 1] - _arcLength[i]);
                }
            }
            if (double.IsNaN(best))
                throw new ClosestPointException("no closest point to " + point);
            u = bestArc / length;
            return bestPoint;
        }

        /// <summary>Samples the curve every step (mm) from start to end, the end point included.</summary>
        public void ComputeSampledPointsAndNormals(double step)
        {
            if (!(step > 0))
                throw new ArgumentOutOfRangeException(nameof(step));
            var points = new List<Point3D>();
            var normals = new List<Vector3D>();
            var length = GetLength();
            if (ControlPoints.Count > 0)
            {
                var count = Math.Max(1, (int)Math.Round(length / step));
                for (var i = 0; i <= count; i++)
                {
                    var u = i / (double)count;
                    points.Add(GetPoint(u));
                    normals.Add(GetNormal(u));
                }
            }
            SampledPoints = points;
            SampledNormals = normals;
        }

        private void Locate(double u, out int index, out double fraction)
        {
            var target = Math.Max(0, Math.Min(1, u)) * _arcLength[_arcLength.Count - 1];
            var lo = 0;
            var hi = _arcLength.Count - 1;
            while (hi - lo > 1)
            {
                var mid = (lo + hi) / 2;
                if (_arcLength[mid] <= target)
                    lo = mid;
                else
                    hi = mid;
            }
            var span = hi > lo ? _arcLength[hi] - _arcLength[lo] : 0;
            index = lo;
            fraction = span > 0 ? (target - _arcLength[lo]) / span : 0;
        }

        /// <summary>Rebuilds the polyline when the control points changed since the last use.</summary>
        private void Build()
        {
            if (_builtFrom != null && _builtFrom.Length == ControlPoints.Count)
            {
                var same = true;
                for (var i = 0; same && i < _builtFrom.Length; i++)
                    same = _builtFrom[i] == ControlPoints[i];
                if (same)
                    return;
            }
            _builtFrom = new Point3D[ControlPoints.Count];
            ControlPoints.CopyTo(_builtFrom, 0);
            _polyline.Clear();
            _arcLength.Clear();
            if (_builtFrom.Length == 0)
                return;
            _polyline.Add(_builtFrom[0]);
            _arcLength.Add(0);
            for (var i = 0; i + 1 < _builtFrom.Length; i++)
            {
                for (var s = 1; s <= StepsPerSegment; s++)
                {
                    var p = Evaluate(i, s / (double)StepsPerSegment);
                    _arcLength.Add(_arcLength[_arcLength.Count - 1] + (p - _polyline[_polyline.Count - 1]).Length);
                    _polyline.Add(p);
                }
            }
        }
    }

    /// <summary>A uniform Catmull-Rom spline through all of its control points.</summary>
    public class CatmullRomSpline : SplineBase
    {
        public CatmullRomSpline(IList<Point3D> controlPoints, Vector3D up) : base(controlPoints, up)
        {
        }

        protected override Point3D Evaluate(int i, double t)
        {
            var n = ControlPoints.Count;
            var p0 = ControlPoints[Math.Max(i - 1, 0)];
            var p1 = ControlPoints[i];
            var p2 = ControlPoints[i + 1];
            var p3 = ControlPoints[Math.Min(i + 2, n - 1)];
            var t2 = t * t;
            var t3 = t2 * t;
            // 0.5 * (2 p1 + (p2 - p0) t + (2 p0 - 5 p1 + 4 p2 - p3) t^2 + (3 p1 - p0 - 3 p2 + p3) t^3)
            return new Point3D(
                0.5 * (2 * p1.X + (p2.X - p0.X) * t + (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * t2 + (3 * p1.X - p0.X - 3 * p2.X + p3.X) * t3),
                0.5 * (2 * p1.Y + (p2.Y - p0.Y) * t + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * t2 + (3 * p1.Y - p0.Y - 3 * p2.Y + p3.Y) * t3),
                0.5 * (2 * p1.Z + (p2.Z - p0.Z) * t + (2 * p0.Z - 5 * p1.Z + 4 * p2.Z - p3.Z) * t2 + (3 * p1.Z - p0.Z - 3 * p2.Z + p3.Z) * t3));
        }
    }

    /// <summary>
    /// A curved projection through a volume along the spline of a region of interest; it carries the region
    /// to the native projection code, which is not part of this build.
    /// </summary>
    public class SplineDefinedProjection<TRoi>
    {
        public SplineDefinedProjection(TRoi roi)
        {
            Roi = roi;
        }

        /// <summary>The region whose spline the projection follows.</summary>
        public TRoi Roi { get; }
    }
}
