namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// The rotation of a volume view: the angles in degrees about the U, V and Z axes. It does not
    /// change; a new rotation replaces it.
    /// </summary>
    public class Rotation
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
    }
}
