using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A mesh vertex: its position and where it lies on the texture.
    /// </summary>
    public class Vertex
    {
        public Vector3D Position { get; set; }

        public TextureMapping TextureMapping { get; set; }
    }

    /// <summary>
    /// A texture coordinate (U, V).
    /// </summary>
    public struct TextureMapping
    {
        public TextureMapping(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }
    }
}
