namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Three indices: the vertices of a mesh triangle, or the X, Y and Z index of a voxel.
    /// </summary>
    public struct Triangle
    {
        public Triangle(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Takes whole-numbered coordinates, such as a voxel index given as a point; fractions are cut off.
        /// </summary>
        public Triangle(double x, double y, double z) : this((int)x, (int)y, (int)z)
        {
        }

        public int X { get; }

        public int Y { get; }

        public int Z { get; }
    }
}
