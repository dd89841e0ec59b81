/*
 * Extends Rect3D with a method that lists its eight corners as absolute points, each made by
 * adding zero or the full SizeX, SizeY and SizeZ to Location.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Domain.Core
{
    public static class BoxExtension
    {
        public static IList<Point3D> GetCornerPoints(this Rect3D box)
        {
            // X changes fastest, then Y, then Z: a box at (1,2,3) of size (4,5,6) gives index 3 as
            // (5,7,3) and index 7 as (5,8,9).
            return new Point3D[]
            {
              box.Location,
              box.Location + new Vector3D(box.SizeX, 0.0, 0.0),
              box.Location + new Vector3D(0.0, box.SizeY, 0.0),
              box.Location + new Vector3D(box.SizeX, box.SizeY, 0.0),
              box.Location + new Vector3D(0.0, 0.0, box.SizeZ),
              box.Location + new Vector3D(box.SizeX, 0.0, box.SizeZ),
              box.Location + new Vector3D(0.0, box.SizeY, box.SizeZ),
              box.Location + new Vector3D(box.SizeX, box.SizeY, box.SizeZ)
            };
        }
    }
}
