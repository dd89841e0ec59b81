/*
 * Perspective view settings that add a 3D camera direction, position and up vector to the shared
 * IView members.
 */
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IPerspectiveProjection : IView
    {
        Vector3D CameraDirection { get; set; }

        Vector3D CameraPosition { get; set; }

        Vector3D CameraUpDirection { get; set; }
    }
}
