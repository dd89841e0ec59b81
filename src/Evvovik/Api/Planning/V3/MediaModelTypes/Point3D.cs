/*
 * Integer 3D coordinate whose components are set only by the constructor; default(Point3D) is (0,
 * 0, 0).
 */
namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public struct Point3D
    {
        public Point3D(int x, int y, int z) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int Z { get; private set; }
    }
}
