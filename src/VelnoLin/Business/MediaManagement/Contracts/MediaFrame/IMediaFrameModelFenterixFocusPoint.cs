/*
 * Volume projection frame with a typed, settable focus point. The generic parameter narrows
 * IMediaFrameModel's read-only FocusPoint to a specific IFenterixFocusPoint type.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    public interface IMediaFrameModelFenterixFocusPoint<TFocusPoint> : IMediaFrameVolProjection where TFocusPoint : IFenterixFocusPoint
    {
        /// <summary>
        /// Gets or sets the focus point.
        /// </summary>
        TFocusPoint FocusPoint { get; set; }

        void SetRoiPosition(System.Windows.Media.Media3D.Point3D roiPosition);
    }
}
