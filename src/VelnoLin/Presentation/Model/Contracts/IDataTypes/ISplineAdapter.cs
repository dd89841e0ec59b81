/*
 * Contract for a 3D spline built from control points, an up vector and a sampling value, with a
 * settable region of interest. Initialize supplies the fixed inputs and the first ROI thickness,
 * and GetNormal gives the normal at parameter t.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Presentation.Model.Contracts.IDataTypes
{
    public interface ISplineAdapter
    {
        IList<Point3D> ControlPoints { get; }
        double Length { get; }
        Vector3D UpVector { get; }
        double Sampling { get; }

        double RoiThickness { get; set; }
        double RoiOffsetNormal { get; set; }
        double RoiStart { get; set; }
        double RoiEnd { get; set; }

        void Initialize(IList<Point3D> points, Vector3D upVector, double sampling, double roiThickness);
        bool IsInitialized();
        Vector3D GetNormal(double t);
    }
}
