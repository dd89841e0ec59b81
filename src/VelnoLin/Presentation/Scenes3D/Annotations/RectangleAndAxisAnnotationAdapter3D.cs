/*
 * Draws a rectangle annotation and a line along the rectangle's normal in a 3D scene, using two
 * line scene models built from one annotation model. The constructor subscribes to the axis and
 * color changes, creates both models with pens taken from the annotation, computes their first
 * geometry and then activates them. The geometry methods rebuild whole line arrays from the
 * annotation's rectangle and the annotated object's radius, then re-render the scene. Deactivation
 * tears down both models before the base class does its own.
 */
using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Arguments;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public sealed class RectangleAndAxisAnnotationAdapter3D : RectangleAnnotationAdapterBase
    {
        private readonly Scene3D _scene;
        private readonly SceneModelLines<Scene3D, Line3D> _rectangleLinesSceneModel;
        private readonly SceneModelLines<Scene3D, Line3D> _axisLineSceneModel;
        private readonly IRectangleAndAxisAnnotationModel _annotation;

        public RectangleAndAxisAnnotationAdapter3D(Scene3D scene, IRectangleAndAxisAnnotationModel annotation, AnnotationAdapterDIArgs diArgs)
            : base(annotation, diArgs)
        {
            _annotation = annotation;
            _scene = scene;

            // Both axis properties lead to the same full recompute of the axis segment, while a
            // color change only swaps the rectangle pen and leaves the axis pen as it is.
            Listener.Attach(annotation, rectAndAxisAnnotation => rectAndAxisAnnotation.AxisPosition, UpdateAxisLine);
            Listener.Attach(annotation, rectAndAxisAnnotation => rectAndAxisAnnotation.AxisMovementAlongNormal, UpdateAxisLine);
            Listener.Attach(annotation, rectAndAxisAnnotation => rectAndAxisAnnotation.Color, UpdateRectanglePen);

            _rectangleLinesSceneModel = new SceneModelLines<Scene3D, Line3D>(new SceneModelConfig<Scene3D>(scene))
            {
                LinePen = new Pen(annotation.Color, annotation.Style, annotation.Thickness),
                IsVisible = !annotation.IsHidden
            };

            _axisLineSceneModel = new SceneModelLines<Scene3D, Line3D>(new SceneModelConfig<Scene3D>(scene))
            {
                LinePen = new Pen(annotation.AxisColor, annotation.Style, annotation.AxisThickness),
                IsVisible = !annotation.IsHidden
            };

            // Must run after both models are assigned, since each update calls SetLines on them,
            // and before Activate, so the models already hold geometry when first shown.
            UpdateRectangle();
            UpdateAxisLine();

            _rectangleLinesSceneModel.Activate();
            _axisLineSceneModel.Activate();
        }

        public override void SetVisibility(bool visibility)
        {
            _rectangleLinesSceneModel.IsVisible = visibility;
            _axisLineSceneModel.IsVisible = visibility;
            _scene.RenderScene();
        }

        /// <summary>
        /// Selection has no visual effect on either line set.
        /// </summary>
        public override void SetSelected(bool isSelected) { }

        public override void OnDeactivateOverride()
        {
            _rectangleLinesSceneModel.Deactivate();
            _axisLineSceneModel.Deactivate();
            base.OnDeactivateOverride();
        }

        /// <summary>
        /// The rectangle takes the pen supplied by the base class, while the axis pen is rebuilt
        /// from the axis color and thickness, without the style argument.
        /// </summary>
        protected override void UpdateStyle(Pen pen)
        {
            _rectangleLinesSceneModel.LinePen = pen;
            _axisLineSceneModel.LinePen = new Pen(new ArgbColor(_annotation.AxisColor.A, _annotation.AxisColor.R, _annotation.AxisColor.G, _annotation.AxisColor.B),
                _annotation.AxisThickness);
            _scene.RenderScene();
        }

        protected override void UpdateRectangle()
        {
            var rectangle = _annotation.Rectangle;
            var annotationSize = Annotation.AnnotatedObject.Radius;
            // The edges are scaled to twice the radius around centre P; for example, radius 5,
            // U=(1,0,0), V=(0,1,0) and P at the origin give start (-5,-5,0) and end (5,5,0).
            var vectorU = rectangle.U * (annotationSize * 2);
            var vectorV = rectangle.V * (annotationSize * 2);
            var point = rectangle.P;
            var start = point - vectorU / 2 - vectorV / 2;
            var end = point + vectorU / 2 + vectorV / 2;

            // Two edges leave start along U and V, and two leave end backwards, which closes the
            // four sides.
            var lines = new[]
            {
                new Line3D {Start = start, End = start + vectorU},
                new Line3D {Start = end, End = end - vectorV},
                new Line3D {Start = start, End = start + vectorV},
                new Line3D {Start = end, End = end - vectorU}
            };

            _rectangleLinesSceneModel.SetLines(lines);

            _scene.RenderScene();
        }
        private void UpdateAxisLine()
        {
            var axistStart = _annotation.AxisPosition;
            var normal = _annotation.Rectangle.U;
            // U×V gives the rectangle normal, and it is normalized so that axis length depends
            // only on the radius.
            normal = Vector3D.CrossProduct(normal, _annotation.Rectangle.V);
            normal.Normalize();

            var axisLength = Annotation.AnnotatedObject.Radius;
            // The segment is centred on AxisPosition with length 2r; for example, radius 5 with
            // normal (0,0,1) at the origin runs from (0,0,-5) to (0,0,5).
            var start = axistStart - normal * axisLength;
            var end = start + normal * axisLength * 2;

            var lines = new[]
            {
                new Line3D {Start = start, End =  end}
            };

            _axisLineSceneModel.SetLines(lines);

            _scene.RenderScene();
        }
        private void UpdateRectanglePen()
        {
            _rectangleLinesSceneModel.LinePen = new Pen(_annotation.Color, _annotation.Style, _annotation.Thickness);
        }
    }
}
