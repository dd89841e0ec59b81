/*
 * Bundles a projection's viewing state: a decimal zoom, a title, a 2D panning offset, camera
 * position, direction and up vector in 3D, and whether it is maximized.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class Projection : IProjection
    {
        public decimal Zoom { get; set; }
        public string Title { get; set; }
        public Vector Panning { get; set; }
        public Vector3D CameraUpDirection { get; set; }
        public Vector3D CameraPosition { get; set; }
        public Vector3D CameraDirection { get; set; }
        public bool Maximized { get; set; }
    }
}
