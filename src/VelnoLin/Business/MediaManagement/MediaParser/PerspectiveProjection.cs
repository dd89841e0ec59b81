/*
 * A view that adds camera position, direction and up direction as 3D vectors for a single-item
 * layout's perspective projection.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class PerspectiveProjection : View, IPerspectiveProjection
    {
        public Vector3D CameraUpDirection { get; set; }
        public Vector3D CameraPosition { get; set; }
        public Vector3D CameraDirection { get; set; }
    }
}
