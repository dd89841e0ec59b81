using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A scene that shows a plane of the patient: the projection plane, seen head-on by an orthographic camera.
    /// Projection and patient coordinates are the same here; subclasses that map them differently override
    /// PatientToProjection and ProjectionToPatient.
    /// </summary>
    public class Scene2D : Scene
    {
        public Scene2D()
        {
            ProjectionPlane = new OrientedPlane(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// The plane that the scene shows; P is its centre, DirU and DirV run along the screen's x and y axes.
        /// </summary>
        public virtual OrientedPlane ProjectionPlane { get; set; }

        /// <summary>
        /// The part of the projection plane that the framebuffer shows, in patient coordinates: P is the point
        /// under framebuffer pixel (0, 0), U runs to pixel (width, 0) and V to pixel (0, height). Needs a render
        /// device.
        /// </summary>
        public OrientedRectangle ViewRectangle
        {
            get
            {
                var framebuffer = RenderDevice.FramebufferDimension;
                var p = FramebufferToPatient(new Point(0, 0));
                var pu = FramebufferToPatient(new Point(framebuffer.X, 0));
                var pv = FramebufferToPatient(new Point(0, framebuffer.Y));
                return new OrientedRectangle { P = p, U = pu - p, V = pv - p };
            }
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
