/*
 * Focus point over a spline-defined region. Roi narrows to SplineDefinedRoi, ChangePosition is
 * redeclared with new so that it returns this type, and a region change takes a PanoramaRegion
 * with an optional Pose3D that defaults to null.
 */
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Types;
using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    public interface ISplineRoiFocusPoint : IFenterixFocusPoint, INotifyPropertyChanged
    {
        SplineDefinedRoi Roi { get; }
        new ISplineRoiFocusPoint ChangePosition(Point3D position);
        ISplineRoiFocusPoint ChangeRoiPosition(Point3D roiPosition); // No clone!
        ISplineRoiFocusPoint ChangeRegionOfInterest(PanoramaRegion panoramaRegion,
                                                    Pose3D viewTransformation = null);
    }
}
