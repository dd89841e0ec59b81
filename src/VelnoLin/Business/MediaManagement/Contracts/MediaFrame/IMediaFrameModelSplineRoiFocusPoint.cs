/*
 * Combines IMediaFrameModel and IMediaFrameVolProjection, adding a settable ISplineRoiFocusPoint
 * and a method that positions the spline from a Point3D.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IMediaFrameModelSplineRoiFocusPoint : IMediaFrameModel, IMediaFrameVolProjection
    {
        void SetSplineRoiPosition(Point3D roiPosition);

        ISplineRoiFocusPoint FocusPoint { get; set; }
    }
}
