using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A point of an annotation fixed to the medium: its position in projection coordinates and the
    /// normal of the plane it was placed on.
    /// </summary>
    public sealed class MediaAnchor
    {
        public MediaAnchor(Point3D position, Vector3D normal)
        {
            Position = position;
            Normal = normal;
        }

        public Point3D Position { get; set; }

        public Vector3D Normal { get; set; }

        public override bool Equals(object obj)
        {
            return obj is MediaAnchor other && Position.Equals(other.Position) && Normal.Equals(other.Normal);
        }

        public override int GetHashCode()
        {
            return Position.GetHashCode() ^ Normal.GetHashCode();
        }
    }
}
