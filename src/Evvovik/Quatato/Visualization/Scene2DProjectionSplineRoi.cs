using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;
using Point = System.Windows.Point;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene2D subclass used for projections with SplineRoi: Only holds the additional
    /// cast for the roi
    /// </summary>
    public class Scene2DProjectionSplineRoi : Scene2D
    {
        /// <summary>
        /// Default plane at the origin, spanned by the X and Y axes.
        /// </summary>
        public Scene2DProjectionSplineRoi()
        {
            ProjectionPlane = new OrientedPlane(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// Cast for the roi
        /// </summary>
        public new SplineDefinedRoi RegionOfInterest
        {
            // Returns null when the base region is not a SplineDefinedRoi.
            get { return base.RegionOfInterest as SplineDefinedRoi; }
            set { base.RegionOfInterest = value as RegionOfInterest; }
        }

        /// <summary>
        /// Patient and projection coordinates are the same in this scene, so both mappings return
        /// their input unchanged.
        /// </summary>
        public override Point3D PatientToProjection(Point3D patientCoord)
        {
            return patientCoord;
        }

        public override Point3D ProjectionToPatient(Point3D projectionCoord)
        {
            return projectionCoord;
        }
    }
}
