using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    /// <summary>
    /// Holds the optional information of a <see cref="VolumeMediaData"/> instance.
    /// </summary>
    public sealed class VolumeViewInfo
    {
        /// <summary>
        /// Only the focus point is required; a null rotation means no view rotation is known.
        /// </summary>
        internal VolumeViewInfo(System.Windows.Media.Media3D.Point3D focusPoint, Vector3D? viewRotation)
        {
            ViewRotation = viewRotation;
            FocusPoint = focusPoint;
        }

        /// <summary>
        /// Gets the focus point.
        /// </summary>
        public System.Windows.Media.Media3D.Point3D FocusPoint { get; private set; }

        /// <summary>
        /// Gets the optional view rotation.
        /// </summary>
        public Vector3D? ViewRotation { get; private set; }
    }
}
