using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// Rectangle annotation for a slice, plus an axis marker whose position is derived from two
    /// crossing planes. It can swap its rectangle between a default and a highlighted look.
    /// </summary>
    public class RectangleAndAxisAnnotationModel : RectangleAnnotationModel, IRectangleAndAxisAnnotationModel
    {
        private Point3D _axisPosition;
        private double _axisMovementAlongNormal;
        private bool _rectangleHighlighted;

        public RectangleAndAxisAnnotationModel()
        {
        }

        public RectangleAndAxisAnnotationModel(Guid mediaFrameSliceId, OrientedRectangle slice, Color axisColor, Color rectangleColor, Color rectangleHighlightedColor) : this(mediaFrameSliceId, slice, RectangleAnnotationAppearance.Solid, axisColor, rectangleColor, rectangleHighlightedColor)
        {
        }

        public RectangleAndAxisAnnotationModel(Guid mediaFrameSliceId, OrientedRectangle slice, RectangleAnnotationAppearance rectangleAnnotationAppearance, Color axisColor, Color rectangleColor, Color rectangleHighlightedColor) : base(mediaFrameSliceId, slice, rectangleAnnotationAppearance)
        {
            AxisColor = axisColor;
            _axisPosition = new Point3D(0,0,0);
            _axisMovementAlongNormal = 0;
            DefaultRectangleColor = rectangleColor;
            HighlightedRectangleColor = rectangleHighlightedColor;
            // The rectangle starts in the unhighlighted colour, which matches
            // _rectangleHighlighted being false.
            Color = rectangleColor;
            _rectangleHighlighted = false;
        }

        public Color AxisColor { get; set; }
        public Color DefaultRectangleColor { get; private set; }
        public Color HighlightedRectangleColor { get; private set; }
        public double AxisThickness { get; set; }

        public double AxisMovementAlongNormal
        {
            get => _axisMovementAlongNormal;
            set
            {
                CompareSetRaiseProperty(ref _axisMovementAlongNormal, value, () => AxisMovementAlongNormal);
            }
        }

        public Point3D AxisPosition
        {
            get => _axisPosition;
            set
            {
                CompareSetRaiseProperty(ref _axisPosition, value, () => AxisPosition);
            }
        }
        
        /// <summary>
        /// Projects the centers of the two perpendicular planes onto the current slice along the slice's normal
        /// (the normalized cross product of the rectangle's edge vectors). The axis position is the projection of the
        /// first projected center onto the plane through the second projected center with the normal of the second plane.
        /// </summary>
        public void UpdateAxisPosition(Point3D centerOfFirstPerpendicularPlane, Point3D centerOfSecondPerpendicularPlane, Vector3D normalOfSecondPlane)
        {
            // Project the center of the first cutting plane onto the orthogonal view plane
            var normalAnnotationAxis = Vector3D.CrossProduct(Rectangle.U, Rectangle.V);
            // Normalizing keeps the projections below at the right distance. If U and V are
            // parallel or zero, the cross product is zero and normalizing it leaves NaN
            // components, so the axis position becomes NaN.
            normalAnnotationAxis.Normalize();
            var projectedCenterOfFirstPerpendicularPlane = OrthogonalProjectionOnToSlicePlane(centerOfFirstPerpendicularPlane, normalAnnotationAxis, Rectangle.P);

            // Project the center of the second cutting plane onto the orthogonal view plane
            var projectedCenterOfSecondPerpendicularPlane = OrthogonalProjectionOnToSlicePlane(centerOfSecondPerpendicularPlane, normalAnnotationAxis, Rectangle.P);

            // Project the center point of the two annotation lines onto the orthogonal view plane
            var centerPointOfIntersection = OrthogonalProjectionOnToSlicePlane(projectedCenterOfFirstPerpendicularPlane, normalOfSecondPlane, projectedCenterOfSecondPerpendicularPlane);

            // Set the annotation axis
            AxisPosition = centerPointOfIntersection;
        }

        public void HighlightRectangle(bool highlight)
        {
            // Returning early means repeated calls with the same state do not reassign Thickness
            // and Color or raise their change notifications again.
            if (highlight == _rectangleHighlighted
                && Color == (highlight ? HighlightedRectangleColor : DefaultRectangleColor)
                && Thickness == (highlight ? 2.5 : 1)) return;

            _rectangleHighlighted = highlight;

            if (highlight)
            {
                // The highlighted and default thicknesses are fixed here, so any Thickness set
                // elsewhere is overwritten on the next toggle.
                Thickness = 2.5;
                Color = HighlightedRectangleColor;
            }
            else
            {
                Thickness = 1;
                Color = DefaultRectangleColor;
            }
        }

        /// <summary>
        /// Project Point onto plane spanned by orthog.
        /// https://stackoverflow.com/questions/23211896/c-sharp-determine-orthogonal-projection-of-point-onto-plane
        /// </summary>
        private Point3D OrthogonalProjectionOnToSlicePlane(Point3D pointOnPerpendicularPlane, Vector3D sliceNormal, Point3D positionOnCurrentPlane)
        {
            // This is a signed distance along sliceNormal, and the result is only a true
            // orthogonal projection when sliceNormal has unit length. For example, point (0,0,5),
            // plane point (0,0,0) and normal (0,0,1) give a distance of 5 and a projection of
            // (0,0,0). A normal of (0,0,2) would give (0,0,-15) instead.
            var distance = Vector3D.DotProduct(pointOnPerpendicularPlane - positionOnCurrentPlane, sliceNormal);
            return pointOnPerpendicularPlane - distance * sliceNormal;
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            // Only these properties are saved and restored. _rectangleHighlighted is not among
            // them, so a restored model reports itself as unhighlighted while Color and Thickness
            // come back with whatever values were saved, possibly the highlighted ones.
            AnnotationModel.Mapper.DefineMap<RectangleAndAxisAnnotationModel>(1, "VelnoLin.Business.Model.Annotations.RectangleAndAxisAnnotationModel", true)
                .Prop(i => i.MediaFrameSliceGuid)
                .Prop(i => i.Rectangle)
                .Prop(i => i.Appearance)
                .Prop(i => i.AxisColor)
                .Prop(i => i.Color)
                .Prop(i => i.DefaultRectangleColor)
                .Prop(i => i.HighlightedRectangleColor)
                .Prop(i => i.Thickness)
                .Prop(i => i.AxisThickness)
                .Prop(i => i.AxisMovementAlongNormal)
                .Prop(i => i.AxisPosition);
        }
    }
}
