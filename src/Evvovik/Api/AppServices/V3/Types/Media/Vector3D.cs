namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// A point or direction in volume space.
    /// </summary>
    public class Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
