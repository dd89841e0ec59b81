/*
 * Bundles a camera's view and projection matrices with its viewport rectangle, and computes their
 * product once at construction so readers get the combined transform without multiplying again.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Visualization
{
    public struct CompiledCamera
    {
        private readonly Matrix3D _viewTransform;
        private readonly Matrix3D _projectionTransform;
        private readonly Matrix3D _viewProjectionTransform;
        private readonly Rect _viewPort;

        public CompiledCamera(Matrix3D viewTransform, Matrix3D projectionTransform, Rect viewPort)
        {
            _viewTransform = viewTransform;
            _projectionTransform = projectionTransform;
            // WPF matrices act on row vectors, so view times projection applies the view transform
            // to a point first and the projection second.
            _viewProjectionTransform = Matrix3D.Multiply(viewTransform, projectionTransform);
            _viewPort = viewPort;
        }

        public readonly Matrix3D ViewTransform => _viewTransform;

        public readonly Matrix3D ProjectionTransform => _projectionTransform;

        public readonly Matrix3D ViewProjectionTransform => _viewProjectionTransform;

        public readonly Rect ViewPort => _viewPort;
    }
}
