using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// Rectangle on one slice of a media frame.
    /// </summary>
    public interface IRectangleAnnotationModel : IColoredLineAnnotationModel
    {
        // Represents an identification of the slice. Does not have to be a "real" slice, but could be any object implementing IMediaFrame.
        Guid MediaFrameSliceGuid { get; }

        // An arbitrary perpendicular rectangle on the respective media frame slice.
        OrientedRectangle Rectangle { get; set; }

        // Small or full rectangle with border and dragging-corners
        RectangleAnnotationAppearance Appearance { get; set; }
    }

    public enum RectangleAnnotationAppearance
    {
        Small, // Only rectangle border and axes will be rendered
        Full, // Border, axes, corners will be rendered
        RedBorder, // Only the border, in red (the slice planes in the 3D view of the MPR layout)
        YellowAndDashed, // Only the border, yellow and dashed (the slice planes in the 3D view of the ceph layouts)
        GeometryYellow, // The border in yellow, in the caller's line style (the curved slices of the panorama layout)
        GeometryOrange, // The border in orange, in the caller's line style
        Solid // Border and axes drawn as solid lines (a rectangle with its axis, when no appearance is given)
    }
}
