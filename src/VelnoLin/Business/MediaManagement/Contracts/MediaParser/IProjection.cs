/*
 * Projection settings that combine a 3D camera with view state. IView stores Zoom as double, but
 * this type stores it as decimal, so moving a value between them needs an explicit conversion.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IProjection
    {
        Vector3D CameraDirection { get; set; }

        Vector3D CameraPosition { get; set; }

        Vector3D CameraUpDirection { get; set; }

        bool Maximized { get; set; }

        Vector Panning { get; set; }

        string Title { get; set; }

        decimal Zoom { get; set; }
    }
}
