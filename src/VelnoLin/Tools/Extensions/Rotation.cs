namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// A rotation given by three angles in degrees: U around the first axis, V around the second,
    /// Z around the third. A rotation never changes; two rotations are equal when their angles are.
    /// </summary>
    public sealed class Rotation
    {
        public Rotation(double u, double v, double z)
        {
            U = u;
            V = v;
            Z = z;
        }

        public double U { get; }

        public double V { get; }

        public double Z { get; }

        /// <summary>
        /// The same rotation with another angle about U.
        /// </summary>
        public Rotation SetU(double u) => new Rotation(u, V, Z);

        /// <summary>
        /// The same rotation with another angle about V.
        /// </summary>
        public Rotation SetV(double v) => new Rotation(U, v, Z);

        public override bool Equals(object obj)
        {
            return obj is Rotation other && U.Equals(other.U) && V.Equals(other.V) && Z.Equals(other.Z);
        }

        public override int GetHashCode()
        {
            return U.GetHashCode() ^ (V.GetHashCode() << 1) ^ (Z.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return $"U: {U}, V: {V}, Z: {Z}";
        }
    }
}
