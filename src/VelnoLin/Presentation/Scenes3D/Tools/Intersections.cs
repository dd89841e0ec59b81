/*
 * Finds the line where the planes of two oriented rectangles meet, each plane given by its origin
 * P and its normal U × V.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.CppCliLib;

namespace VelnoLin.Presentation.Scenes3D.Tools
{
    public class Intersections
    {
        public static Point3D[] PlanePlane(OrientedRectangle thisViewRect, OrientedRectangle otherViewRect)
        {
            Point3D point;
            Vector3D dir;
            Intersectiond.PlanePlane(thisViewRect.P, Vector3D.CrossProduct(thisViewRect.U, thisViewRect.V),
                otherViewRect.P, Vector3D.CrossProduct(otherViewRect.U, otherViewRect.V), out point, out dir);
            // The segment spans point − dir to point + dir, so it is twice as long as the returned
            // direction.
            return new Point3D[] { point - dir, point + dir };
        }
    }
}
