/*
 * Builds Matrix3D values for a camera pipeline: a view matrix from a position, a look direction
 * and an up vector, and a perspective or orthographic projection. WPF uses row vectors, so
 * translation sits in the fourth row, and the -1 in M34 supplies the perspective divide.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Math3D
{
    public abstract class MatrixHelpers
    {
        /// <summary>
        /// Create a view matrix
        /// </summary>
        /// <param name="cameraPosition"></param>
        /// <param name="lookAtDir"></param>
        /// <param name="up"></param>
        /// <returns>Matrix3D</returns>
        public static Matrix3D CreateViewMatrix(Vector3D cameraPosition, Vector3D lookAtDir, Vector3D up)
        {
            Vector3D w, u, v;

            // lookAtDir and up may have any length because both are normalized here, but an up
            // parallel to lookAtDir makes the cross product, and so u, zero.
            up.Normalize();
            w = -lookAtDir;
            w.Normalize();

            u = Vector3D.CrossProduct(up, w);
            u.Normalize();

            // w and u are already orthogonal unit vectors, so v needs no normalizing.
            v = Vector3D.CrossProduct(w, u);

            return new Matrix3D(
                u.X, v.X, w.X, 0,
                u.Y, v.Y, w.Y, 0,
                u.Z, v.Z, w.Z, 0,
                -Vector3D.DotProduct(u, cameraPosition), -Vector3D.DotProduct(v, cameraPosition), -Vector3D.DotProduct(w, cameraPosition), 1);
        }

        public static Matrix3D CreatePerspectiveProjectionMatrix(int framebufferWidth, int framebufferHeight, double fovRad, double nearPlane, double farPlane, Vector viewportShift)
        {
            var aspectRatio = (double)framebufferWidth / (double)framebufferHeight;

            // The field of view is scaled by the aspect ratio before halving; for example,
            // 1920x1080 gives an aspect ratio of about 1.778.
            var halfFovTan = Math.Abs(Math.Tan(fovRad * aspectRatio / 2));
            var yScale = aspectRatio / halfFovTan;
            var xScale = 1.0 / halfFovTan;

            var D33 = farPlane / (nearPlane - farPlane);
            // An infinite far plane would give infinity over negative infinity, which is NaN, so
            // the limiting value -1 is used instead.
            if (double.IsPositiveInfinity(farPlane))
            {
                D33 = -1.0;
            }

            var D43 = nearPlane * D33;
            var m = new Matrix3D(
                xScale, 0, 0, 0,
                0, yScale, 0, 0,
                0, 0, D33, -1,
                0, 0, D43, 0);

            // correct for non-square viewport
            if (aspectRatio < 1)
            {
                m.M11 *= aspectRatio;
                m.M22 *= aspectRatio;
            }

            // prepare for viewport shift
            m.M14 = viewportShift.X / (0.5 * framebufferWidth);
            // Converts the pixel shift to normalized device units, where half the framebuffer maps
            // to 1; for example, 10 px on an 800-wide buffer gives 0.025.
            m.M24 = viewportShift.Y / (0.5 * framebufferHeight);

            return m;
        }

        public static Matrix3D CreateOrthographicProjectionMatrix(double width, double height, double near, double far)
        {
            // Maps view-space z = -near to depth 0 and z = -far to depth 1, since (z + near) /
            // (near - far) gives those values.
            var d33 = 1.0 / (near - far);
            var d43 = near * d33;
            return new Matrix3D(
                2.0 / width, 0, 0, 0,
                0, 2.0 / height, 0, 0,
                0, 0, d33, 0,
                0, 0, d43, 1);
        }
    }
}
