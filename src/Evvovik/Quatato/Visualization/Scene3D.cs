using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A scene that shows the patient in 3D, turned by Rotation (degrees about x, y and z) and cut by an
    /// optional clipping plane. Projection and patient coordinates are the same here.
    /// </summary>
    public class Scene3D : Scene
    {
        public Scene3D()
        {
            ClippingPlane = new OrientedPlane(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
        }

        public virtual OrientedPlane ClippingPlane { get; set; }

        public virtual bool IsClippingPlaneActive
        {
            get { return false; }
        }

        /// <summary>The view rotation in degrees about the x, y and z axes.</summary>
        public virtual Vector3D Rotation { get; set; }

        /// <summary>Adds delta (degrees about x, y and z) to Rotation.</summary>
        public void RotateBy(Vector3D delta)
        {
            Rotation += delta;
        }

        public override Point3D PatientToProjection(Point3D worldCoord)
        {
            return worldCoord;
        }

        public override Point3D ProjectionToPatient(Point3D projectionCoord)
        {
            return projectionCoord;
        }

        /// <summary>
        /// The ray through a canvas pixel, from the near plane (depth 0) to the far plane (depth 1), in patient
        /// coordinates.
        /// </summary>
        public override Ray GetRayFromCanvasPixel(Point canvasPoint)
        {
            return new Ray { Start = CanvasToPatient(canvasPoint, 0), End = CanvasToPatient(canvasPoint, 1) };
        }
    }
}
