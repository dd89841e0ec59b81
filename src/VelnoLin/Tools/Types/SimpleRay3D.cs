using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A ray: the point it starts at and its direction.
    /// </summary>
    public struct SimpleRay3D
    {
        public readonly Point3D Point;
        public readonly Vector3D Direction;

        public SimpleRay3D(Point3D point, Vector3D direction)
        {
            Point = point;
            Direction = direction;
        }
    }
}
