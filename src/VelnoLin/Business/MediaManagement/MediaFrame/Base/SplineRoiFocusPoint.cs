/*
 * Models a focus point bound to a region of interest laid along a Catmull-Rom spline. Each point
 * keeps both a world position and a position in region coordinates. Changing the position or the
 * region yields a new point, or returns this when the position is unchanged. World positions are
 * mapped into region coordinates and back, so the stored world position is the one the region
 * yields, which need not be the one requested.
 */
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    public partial class SplineRoiFocusPoint : FenterixFocusPoint, ISplineRoiFocusPoint
    {
        /// <summary>
        /// Eleven control points mirrored about x = 0 in the z = 0 plane.
        /// CreateDefaultSplineDefinedRoi uses them to build the parameterless constructor's region.
        /// </summary>
        protected static readonly FenterixSpline defaultSplineData = new FenterixSpline(new[]
        {
            new Point3D(-66.92, 34.58, 0),
            new Point3D(-54.48, 12.58, 0),
            new Point3D(-38.20, -15.21, 0),
            new Point3D(-30.07, -37.24, 0),
            new Point3D(-20.05, -61.31, 0),
            new Point3D(0.00, -67.10, 0),
            new Point3D(20.05, -61.31, 0),
            new Point3D(30.07, -37.24, 0),
            new Point3D(38.20, -15.21, 0),
            new Point3D(54.48, 12.58, 0),
            new Point3D(66.92, 34.58, 0)
        }, 0, new System.Windows.Vector(0, 0));


        [MapperInitialization]
        static void InitializeMapper()
        {
            // Registers this type with MetaDataMapper under its full type name; the attribute
            // marks this static method for mapper setup.
            MetaDataMapper.DefineMap<SplineRoiFocusPoint>(1, "VelnoLin.Business.MediaManagement.MediaFrame.Base.SplineRoiFocusPoint", false);
        }

        internal SplineRoiFocusPoint(Point3D position, Point3D roiPosition, SplineDefinedRoi roi) 
        {
            Initialize(position, roiPosition, roi);
        }

        /// <summary>
        /// A focus point on the middle of the default curve.
        /// </summary>
        public SplineRoiFocusPoint()
            : this(CreateDefaultSplineDefinedRoi())
        {
        }

        /// <summary>
        /// A focus point on the middle of the region's curve: region coordinate 0 is the curve's
        /// midpoint.
        /// </summary>
        internal SplineRoiFocusPoint(SplineDefinedRoi roi)
            : this(roi.RoiToWorld(new Point3D()), new Point3D(), roi)
        {
        }



        /// <summary>
        /// Yields null if the base region is of another type, and the Change methods below would
        /// then throw NullReferenceException.
        /// </summary>
        public SplineDefinedRoi Roi => base.Roi as SplineDefinedRoi;

        public override IFenterixFocusPoint ChangePosition(Point3D position)
        {
            if (position != Position)
            {
                // Round-tripping keeps Position and RoiPosition consistent: the new world position
                // is whatever RoiToWorld gives for the mapped region coordinate.
                var relRoiPos = Roi.WorldToRoi(position);
                return new SplineRoiFocusPoint(Roi.RoiToWorld(relRoiPos), relRoiPos, Roi);
            }

            return this;
        }

        ISplineRoiFocusPoint ISplineRoiFocusPoint.ChangePosition(Point3D position)
        {
            return (ISplineRoiFocusPoint)ChangePosition(position);
        }

        public ISplineRoiFocusPoint ChangeRoiPosition(Point3D roiPosition)
        {
            if (roiPosition != RoiPosition)
            {
                // The world position is derived from the region coordinate, and the region object
                // is shared with this point.
                return new SplineRoiFocusPoint(Roi.RoiToWorld(roiPosition), roiPosition, Roi);
            }
            return this;
        }

        /// <returns>A new focus point with a new roi but the current transformation</returns>
        public ISplineRoiFocusPoint ChangeRegionOfInterest(PanoramaRegion panoramaRegion, Pose3D viewTransformation = null)
        {
            var splineDefinedRoi = ToSplineDefinedRoi(panoramaRegion);

            if (viewTransformation == null)
            {
                // In both branches the new point sits at region coordinate 0 of the new region, so
                // the old position is not carried over.
                return new SplineRoiFocusPoint(splineDefinedRoi);
            }

            var transform = viewTransformation.ToMatrix();

            // The region receives the inverse of the view pose matrix.
            transform.Invert();

            splineDefinedRoi.SetCurrentTransform(transform);

            return new SplineRoiFocusPoint(splineDefinedRoi);
        }

        public static SplineDefinedRoi ToSplineDefinedRoi(PanoramaRegion panoramaRegion)
        {
            // Uses the transformed control points, so any transform already on the panorama spline
            // is built into the new curve.
            CatmullRomSpline catmullRomSpline = new CatmullRomSpline(panoramaRegion.Spline.TransformedControlPoints.ToList(), new Vector3D(0, 0, 1));

            // The sampling step of 0.4 is the same one the default region uses.
            catmullRomSpline.ComputeSampledPointsAndNormals(0.4);

            return new SplineDefinedRoi(catmullRomSpline, panoramaRegion.Thickness, panoramaRegion.Height, panoramaRegion.SplineRoiOffset);
        }

        public override IFenterixFocusPoint Clone()
        {
            // The clone shares the same Roi object.
            return new SplineRoiFocusPoint(Position, RoiPosition, Roi);
        }

        private static SplineDefinedRoi CreateDefaultSplineDefinedRoi()
        {
            var s = new CatmullRomSpline(defaultSplineData.TransformedControlPoints.ToList(), new Vector3D(0, 0, 1));
            s.ComputeSampledPointsAndNormals(0.4);
            // By the argument order in ToSplineDefinedRoi, the region has thickness 30, height 200
            // and offset 0.
            return new SplineDefinedRoi(s, 30, 200, 0);
        }
    }
}
