using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Math3D;
using VelnoLin.Tools.Types;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement
{
    public abstract class MediaFrameSharedBehavior
    {
        /// <summary>
        /// Creates transformations that are commonly used when working on a frame and specifies
        /// the relative size and the viewport translation.
        /// </summary>
        /// <param name="resolution">The multiplier applied to the viewport size to calculated the size of the projection. An example: using the value of 0.5 makes the projection half of the viewport size</param>
        /// <param name="panning">Indicates the translation of the projection. In order to show the projection in the center of the viewport set (0 , 0) and to move it down you can pass down values in the Y dimension and to the right to the X dimension</param>
        /// <param name="viewportSize">The size of the viewport.</param>
        /// <param name="viewTransform">The returned view transform.</param>
        /// <param name="projectionTransform">The returned projection transform.</param>
        public static void GetMatricesFor2DProjectionFrame(double resolution, Vector panning, Size viewportSize,
            out Matrix3D viewTransform, out Matrix3D projectionTransform)
        {
            // Recalculate the projection dimensions
            projectionTransform = MatrixHelpers.CreateOrthographicProjectionMatrix(viewportSize.Width * resolution, viewportSize.Height * resolution, 990, 1010);

            // The eye sits 1000 units along +Z, looking down -Z, so the 990 to 1010 near/far range
            // keeps only depth from z = 10 to z = -10. Panning shifts the eye in X and Y only, so
            // the depth range does not change.
            var eye = new Vector3D(panning.X, panning.Y, 1000);

            var view = new Matrix3D();

            // The up vector (0, 1, 0) must not be parallel to the look direction (0, 0, -1), or
            // the view matrix cannot be built.
            viewTransform = view * MatrixHelpers.CreateViewMatrix(eye, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0));

            return;
        }

        /// <summary>
        /// This is the default definition for the viewer input. This will focus the projection transformation in the middle of the projection.
        /// </summary>
        /// <param name="frame">The frame with the content.</param>
        /// <returns>The ray pointing at the middle of the frame's content.</returns>
        public static SimpleRay3D CalculateDefaultDisplayFocus(IMediaFrameModel frame)
        {
            // For content of 512 x 256, this is the content point (256, 128, 0.5), mapped into
            // projection space. The Z value of 0.5 takes the middle of the content's depth.
            var defaultDisplayFocus = new SimpleRay3D(
                frame.ContentToProjection(new Point3D(frame.ContentSize.Width / 2, frame.ContentSize.Height / 2, .5)),
                new Vector3D(0, 1, 0));

            return defaultDisplayFocus;
        }
    }
}
