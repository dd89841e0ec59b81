using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A parallel projection through a box: the image plane is the box's front face (U, V), every ray runs
    /// along W through the whole depth of the box. A screen position counts in samples of SamplingU and
    /// SamplingV from the box's origin.
    /// </summary>
    public class ParallelProjection : Projection
    {
        public ParallelProjection(BoxRoi roi)
        {
            Roi = roi;
            Thickness = roi.Box.SizeZ;
        }

        public BoxRoi Roi { get; private set; }

        public override Ray GetRay(Point position)
        {
            Rect3D box = Roi.Box;
            var start = new Point3D(box.X + position.X * SamplingU, box.Y + position.Y * SamplingV, box.Z);
            var end = new Point3D(start.X, start.Y, box.Z + box.SizeZ);
            return new Ray { Start = Roi.RoiToWorld(start), End = Roi.RoiToWorld(end) };
        }

        public override Ray GetRay(int x, int y)
        {
            return GetRay(new Point(x, y));
        }
    }
}
