/*
 * Focus point limited to a box region. Roi narrows to BoxRoi, ChangePosition is redeclared with
 * new so that it returns this narrower type, and a region change takes a Rect3D with an optional
 * Pose3D that defaults to null.
 */
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Types;
using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    public interface IBoxRoiFocusPoint : IFenterixFocusPoint, INotifyPropertyChanged
    {
        BoxRoi Roi { get; }
        new IBoxRoiFocusPoint ChangePosition(Point3D position);
        IBoxRoiFocusPoint ChangeRoiPosition(Point3D roiPosition); // No clone!
        IBoxRoiFocusPoint ChangeRegionOfInterest(Rect3D box,
                                                 Pose3D viewTransformation = null);
    }
}
