/*
 * Models a region of interest laid along a spline, with its own coordinates: X runs along the
 * spline and is centred on its midpoint, Y is the offset along the spline normal, and Z is the
 * height. Property setters clamp or compare their input and call Update, which only advances a
 * modification counter. RoiToWorld and WorldToRoi convert points using the spline's point, normal
 * and closest-point queries together with the matrix from CurrentTransform. InitializeMapper
 * registers how this ROI and its CatmullRomSpline are rebuilt from mapped metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// A specific RegionOfInterest type, defined by a SplineBase function,
    /// the spline function goes through the heart of this ROI.
    /// By using a size information, thickness and height, an ROI volume is defined.
    /// </summary>
    public class SplineDefinedRoi : RegionOfInterest
    {
        /// <summary>
        /// Shared by all instances and incremented atomically, so instance numbers start at 1 and
        /// are unique even across threads.
        /// </summary>
        private static int _instanceCount;
        private readonly int _instanceNo;

        private SplineBase _spline;
        private double _roiStart;
        private double _roiEnd;
        private double _roiOffsetNormal;
        private double _thickness; // thickness is in y-direction of the roi (for RoiUp)
        private double _height; // height is in z-direction of the roi
        private int _modificationCount;

        /// <summary>The region of a bare curve: no height and not shifted along its normals.</summary>
        public SplineDefinedRoi(SplineBase spline, double thickness) : this(spline, thickness, 0, 0)
        {
        }

        /// <summary>
        /// _spline must be assigned before RoiStart and RoiEnd, because those setters read the
        /// spline length to clamp. The setters skip unchanged values, so after construction the
        /// counter equals the number of values that actually changed.
        /// </summary>
        public SplineDefinedRoi(SplineBase spline, double thickness, double height, double roiOffsetNormal)
        {
            _instanceNo = Interlocked.Increment(ref _instanceCount);

            _modificationCount = 0;
            _spline = spline;
            Thickness = thickness;
            Height = height;
            RoiOffsetNormal = roiOffsetNormal;
            // By default the ROI covers the whole spline. For example, a length of 10 gives
            // RoiStart -5 and RoiEnd 5.
            RoiStart = -spline.GetLength() / 2;
            RoiEnd = spline.GetLength() / 2;
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            // A rebuilt spline starts with an empty point list whose capacity is the mapped
            // control point count and an up vector of +Z. ComputeSampledPointsAndNormals(0.4) is
            // then called on it.
            CatmullRomSpline.GenericClassMap.List(i => i.ControlPoints)
                .Ctor(i => new CatmullRomSpline(new List<Point3D>(i.GetList("ControlPoints").OfType<MetaObject>().Count()), new Vector3D(0.0, 0.0, 1.0)))
                .ActionTo((metaObject, spline) => spline.ComputeSampledPointsAndNormals(0.4));

            RegionOfInterest.MetaDataMapper.DefineMap<SplineDefinedRoi>(1, "VelnoLin.Tools.Domain.Core.SplineDefinedRoi", false)
                .Prop(i => i.Thickness)
                .Prop(i => i.Height)
                .Prop(i => i.RoiStart)
                .Prop(i => i.RoiEnd)
                .Prop(i => i.RoiOffsetNormal)
                .Prop(i => i.Spline)

                .Ctor(m =>
                {
                    // Only spline, thickness, height and offset reach the constructor. If
                    // construction throws, the exception is written to the console and the map
                    // yields null.
                    try
                    {
                        return new SplineDefinedRoi(m.GetValue(i => i.Spline), m.GetValue(i => i.Thickness),
                            m.GetValue(i => i.Height), m.GetValue(i => i.RoiOffsetNormal));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                    return null;
                });
        }

        public SplineBase Spline
        {
            get => _spline;
            // Clone is the only caller. Unlike the other setters, it bumps the counter without
            // comparing values.
            private set
            {
                _spline = value;

                Update();
            }
        }

        public double Thickness
        {
            get => _thickness;

            set
            {
                // An almost-equal value returns early, so a no-op assignment is not counted as a
                // modification.
                if(_thickness.AlmostEqual(value))
                    return;

                _thickness = value;
                               
                Update();
            }
        }

        public double Height
        {
            get => _height;

            set
            {
                if(_height.AlmostEqual(value))
                    return;

                _height = value;
                
                Update();
            }
        }

        public double RoiOffsetNormal
        {
            get => _roiOffsetNormal;

            set
            {
                if(_roiOffsetNormal.AlmostEqual(value))
                    return;

                _roiOffsetNormal = value;

                Update();
            }
        }

        public double RoiStart
        {
            get => _roiStart;
            set
            {
                var splineStart = -Spline.GetLength() / 2;

                // Clamps to the spline's span [-L/2, L/2]. With L = 10, a value of -8 becomes -5
                // and 3 stays 3.
                var newRoiStart = System.Math.Max(splineStart, System.Math.Min(-splineStart, value));

                if (newRoiStart.AlmostEqual(_roiStart))
                    return;

                _roiStart = newRoiStart;

                Update();
            }
        }

        public double RoiEnd
        {
            get => _roiEnd;
            set
            {
                var splineEnd = Spline.GetLength() / 2;

                // Clamps the same way. With L = 10, a value of 7 becomes 5.
                var newRoiEnd = System.Math.Max(-splineEnd, System.Math.Min(splineEnd, value));

                if (newRoiEnd.AlmostEqual(_roiEnd))
                    return;

                _roiEnd = newRoiEnd;

                Update();
            }
        }

        public int ModificationCount => _modificationCount;
        public int InstanceNo => _instanceNo;

        /// <summary>
        /// Half the largest extent. For example, start -5, end 5, thickness 2 and height 1 give
        /// max(10, 2) / 2 = 5.
        /// </summary>
        public override double RoiRadius => System.Math.Max(RoiEnd - RoiStart, System.Math.Max(Thickness, Height)) / 2;

        /// <summary>
        /// X bounds are exclusive, while the Y and Z bounds are inclusive.
        /// </summary>
        public override bool IsRoiPointInside(Point3D roiPosition)
            => roiPosition.X > RoiStart
            && roiPosition.X < RoiEnd
            && System.Math.Abs(roiPosition.Y) <= Thickness / 2
            && System.Math.Abs(roiPosition.Z) <= Height / 2;

        /// <summary>
        /// Maps [-L/2, L/2] onto [0, 1]. With L = 10, x = 2.5 gives 0.75.
        /// </summary>
        public double RoiCoordToSplineParam(double roiCoordX)
            => roiCoordX / Spline.GetLength() + 0.5;

        public override Point3D RoiToWorld(Point3D roiCoord)
        {
            var splineParam = RoiCoordToSplineParam(roiCoord.X);
            var worldCoord = Spline.GetPoint(splineParam);
            // Y moves the point along the spline normal at that parameter.
            worldCoord += roiCoord.Y * Spline.GetNormal(splineParam);
            // Z replaces the spline point's height instead of being added to it.
            worldCoord.Z = roiCoord.Z;
            var roiToWorldTransform = CurrentTransform.GetFinalMatrix();
            return roiToWorldTransform.Transform(worldCoord);
        }

        public override void SetCurrentTransform(Matrix3D transformation)
        {
            CurrentTransform.Matrix = transformation;

            Update();
        }

        /// <summary>
        /// Recomputes nothing. It only advances the counter, atomically.
        /// </summary>
        public void Update()
        {
            Interlocked.Increment(ref _modificationCount);
        }

        public double SplineParamToRoiCoord(double splineParam)
        {
            // Inverse of RoiCoordToSplineParam. With L = 10, param 0.75 gives 2.5.
            return (splineParam - 0.5) * Spline.GetLength();
        }

        public override bool TryWorldToRoi(Point3D worldCoord, out Point3D roiCoord)
        {
            // Only ClosestPointException is turned into false. Any other exception from WorldToRoi
            // propagates.
            try
            {
                roiCoord = WorldToRoi(worldCoord);

                return true;
            }
            catch (ClosestPointException)
            {
                roiCoord = new Point3D();
                return false;
            }
        }

        public override Point3D WorldToRoi(Point3D worldCoord)
        {
            // Matrix3D is a struct, so inverting this local copy leaves CurrentTransform
            // untouched. Invert throws if the matrix is not invertible.
            var worldToRoiTransform = CurrentTransform.GetFinalMatrix();
            worldToRoiTransform.Invert();
            var transformedWorldPoint = worldToRoiTransform.Transform(worldCoord);
            var closestPoint = Spline.GetClosestPoint(transformedWorldPoint, out var resultingSplineParam);
            // Aligning Z with the query point keeps height differences out of the Y distance
            // below.
            closestPoint.Z = transformedWorldPoint.Z;

            var roiCoord = new Point3D(SplineParamToRoiCoord(resultingSplineParam), 0, transformedWorldPoint.Z);

            // The distance is capped at half the thickness. For example, a distance of 3 with
            // thickness 2 gives Y = 1.
            roiCoord.Y = System.Math.Min((transformedWorldPoint - closestPoint).Length, Thickness / 2);

            var originalNormal = Spline.GetNormal(resultingSplineParam);
            // Points on the side opposite the normal get a negative Y.
            if (Vector3D.DotProduct(transformedWorldPoint - closestPoint, originalNormal) < 0)
                roiCoord.Y *= -1;

            // Z is clamped to ±Height / 2. For example, height 1 and z 2 give 0.5.
            roiCoord.Z = System.Math.Max(-Height / 2, System.Math.Min(roiCoord.Z, Height / 2));
            return roiCoord;
        }

        public SplineDefinedRoi Clone()
        {
            // MemberwiseClone would share the transform and spline with the original, so both are
            // replaced below. _instanceNo is copied unchanged.
            var result = (SplineDefinedRoi) MemberwiseClone();
            result.CurrentTransform = CurrentTransform.Clone();
            var controlPoints = new List<Point3D>(Spline.ControlPoints.Count);
            using (var cpEn = Spline.ControlPoints.GetEnumerator())
                while (cpEn.MoveNext())
                {
                    var cp = cpEn.Current;
                    controlPoints.Add(new Point3D(cp.X, cp.Y, cp.Z));
                }

            // The copy is built from the control points with a +Z up vector.
            var spline = new CatmullRomSpline(controlPoints, new Vector3D(0, 0, 1));

            // Assigning through the setter bumps the clone's modification count.
            result.Spline = spline;

            return result;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as SplineDefinedRoi);
        }

        public bool Equals(SplineDefinedRoi obj)
        {
            if (obj is null) return false;
            // Every numeric property is compared with AlmostEqual, and spline equality is decided
            // by SplineBase.Equals.
            if (RoiRadius.AlmostEqual(obj.RoiRadius))
            {
                if (Thickness.AlmostEqual(obj.Thickness))
                {
                    if (Height.AlmostEqual(obj.Height))
                    {
                        if (RoiOffsetNormal.AlmostEqual(obj.RoiOffsetNormal))
                        {
                            if (RoiStart.AlmostEqual(obj.RoiStart))
                            {
                                if (RoiEnd.AlmostEqual(obj.RoiEnd))
                                {
                                    return Spline.Equals(obj.Spline);
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Sums the property values with the spline hash and truncates the result to int.
            return (int) (this.Thickness + Height + RoiOffsetNormal + RoiStart + RoiEnd + RoiRadius + Spline.GetHashCode());
        }

        public override string ToString()
        {
            var _splinePoints = new StringBuilder();
            // Each control point is followed by ", ", including the last one. RoiStart and RoiEnd
            // are not included.
            foreach (var point in Spline.ControlPoints)
                _splinePoints.Append(point).Append(", ");
            return string.Format("SplineDefinedRoi: Spline: {0}, Thickness: {1}, Height: {2}, RoiOffset: {3}",
                _splinePoints, Thickness, Height, RoiOffsetNormal);
        }

        /// <summary>
        /// Returns four points in the Z = 0 plane at X = RoiStart and RoiEnd, with Y = ±Thickness /
        /// 2. Both negations of RoiStart cancel. For example, start -5, end 5 and thickness 2 give
        /// (-5,-1,0), (5,-1,0), (-5,1,0) and (5,1,0), in that order.
        /// </summary>
        public override IEnumerable<Point3D> GetCornerPoints()
        {
            var result = new List<Point3D>();

            var splineStart = -RoiStart;
            var splineEnd = RoiEnd;
            var heightHalf = Thickness / 2;

            result.Add(new Point3D(-splineStart, -heightHalf, 0));
            result.Add(new Point3D(splineEnd, -heightHalf, 0));
            result.Add(new Point3D(-splineStart, heightHalf, 0));
            result.Add(new Point3D(splineEnd, heightHalf, 0));

            return result;
        }
    }
}
