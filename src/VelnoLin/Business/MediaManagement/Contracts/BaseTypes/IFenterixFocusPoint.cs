/*
 * Focus point holding a 3D position, a region of interest and that region's position. Clone and
 * each Change method return an IFenterixFocusPoint, which the box and spline variants narrow to
 * their own types.
 */
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Types;
using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    public interface IFenterixFocusPoint : INotifyPropertyChanged
    {
        RegionOfInterest Roi { get; }

        IFenterixFocusPoint Clone();

        Point3D Position { get; }
        Point3D RoiPosition { get; }

        IFenterixFocusPoint ChangePosition(Point3D position);
        IFenterixFocusPoint ChangeViewTransformation(Pose3D viewTransformation);
    }
}
