/*
 * Draws an annotation rectangle from another view as a line in this 2D scene, along the direction
 * where the rectangle's plane crosses the plane of the currently shown slice. The constructor
 * builds a line scene model with the annotation's pen, computes the lines and activates the model.
 * It then re-runs the line computation whenever the annotated object's effective slice changes,
 * and restyles the lines whenever the annotation's thickness changes. Every change to lines, style
 * or visibility ends with a scene render.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// Creates a visualization of a line perpendicular to the scene in the adjacent view, 
    /// that is (and has to be) part of the same media frame volume.
    /// </summary>
    public sealed class RectangleAnnotationAdapter2D : RectangleAnnotationAdapterBase
    {
        private readonly Scene2D _scene;
        private readonly SceneModelLines<Scene2D, Line3D> _sceneModel;

        /// <summary>
        /// Creates a new <see cref="RectangleAnnotationAdapter2D"/> and starts
        /// updating its annotations accordingly.
        /// </summary>
        public RectangleAnnotationAdapter2D(
                Scene2D scene,
                IRectangleAnnotationModel annotation,
                AnnotationAdapterDIArgs diArgs)
            : base(
                annotation: annotation,
                diArgs:     diArgs)
        {
            _scene = scene;

            // The pen takes the annotation's color, style and thickness, and the model starts
            // hidden when the annotation is hidden.
            _sceneModel = new SceneModelLines<Scene2D, Line3D>(
                    new SceneModelConfig<Scene2D>(scene))
                { LinePen = new(annotation.Color, annotation.Style, annotation.Thickness), IsVisible = !annotation.IsHidden };

            // The lines are set before the model is activated.
            UpdateRectangle();
            _sceneModel.Activate();

            var changeListener = Listener;
            // Moving to another slice changes the crossing direction and the transform, so the
            // whole line set is rebuilt.
            changeListener.Attach(
                Annotation.AnnotatedObject as IMediaFrameVolSliceProjection,
                x => x.EffectiveSlice,
                UpdateRectangle);
            changeListener.Attach(
                annotation,
                x => x.Thickness,
                UpdateRectangleThickness);
        }

        /// <inheritdoc />
        public override void SetVisibility(bool visibility)
        {
            _sceneModel               .IsVisible = visibility;
            _scene.RenderScene();
        }

        /// <inheritdoc />
        public override void OnDeactivateOverride()
        {
            // The scene model is deactivated before the base class runs its own deactivation.
            _sceneModel.Deactivate();
            base.OnDeactivateOverride();
        }

        /// <inheritdoc />
        protected override void UpdateStyle(Pen pen)
        {
            _sceneModel.LinePen = pen;
            _scene.RenderScene();
        }

        /// <inheritdoc />
        protected override void UpdateRectangle()
        {
            var plane = ((IMediaFrameVolSliceProjection)Annotation.AnnotatedObject).EffectiveSlice;
            var worldToSlice = plane.GetToWorldTransformation();
            // Invert changes the matrix in place, turning the slice-to-world transform into
            // world-to-slice, so the line end points are expressed in the slice's coordinates.
            worldToSlice.Invert();

            var intersectLines = CreateIntersectionLineSet(
                    plane, Annotation.Rectangle,
                    p => worldToSlice.Transform(p));

            _sceneModel.SetLines(intersectLines);
            _scene.RenderScene();
        }
        /// <summary>
        /// The normal of each rectangle is the cross product of its U and V edges. The cross
        /// product of the two normalized normals lies in both planes, so it points along their line
        /// of intersection. Its length is the sine of the angle between the planes, so callers must
        /// normalize it.
        /// </summary>
        private static Vector3D InitializePlanePlaneOfIntersectiond(OrientedRectangle currentPlane, OrientedRectangle crossingPlane)
        {
            Vector3D n1;
            Vector3D n2;

            n2 = Vector3D.CrossProduct(currentPlane.U, currentPlane.V);
            n1 = Vector3D.CrossProduct(crossingPlane.U, crossingPlane.V);
            n1.Normalize();
            n2.Normalize();
            return Vector3D.CrossProduct(n1, n2);
        }

        private IEnumerable<Line3D> CreateIntersectionLineSet(
                OrientedRectangle thisViewRect,
                OrientedRectangle otherViewRect,
                Func<Point3D,Point3D> transform)
        {
            var vec = InitializePlanePlaneOfIntersectiond(thisViewRect, otherViewRect);
            vec.Normalize();

            // We use the center of the view rectangle for two symmetric lines.
            var center = otherViewRect.P;
            var icrossMin_VecLen = GetRectangleAnnotationLength();

            // There are two segments, one on each side of the centre, each running from 5 units
            // out to the computed length. For example, with the default length of 15 the segments
            // cover 5 to 15 and −5 to −15, leaving a 10-unit gap around the centre.
            return new Line3D[]
            {
                CreateLine(center +  vec * 5d, center +  vec * icrossMin_VecLen, transform),
                CreateLine(center + -vec * 5d, center + -vec * icrossMin_VecLen, transform),
            };
        }

        /// <summary>
        /// Calculates the length of the perpendicular line in the World
        /// </summary>
        private double GetRectangleAnnotationLength()
        {
            switch (Annotation.Appearance)
            {
                case RectangleAnnotationAppearance.Full:
                    // In Full mode the length is the diagonal of this scene's view rectangle, so
                    // the line spans the visible area. For example, with |U| = 300 and |V| = 400
                    // the length is 500.
                    var rect        = _scene.ViewRectangle;
                    var delta       = Math.Pow(rect.U.Length, 2);
                    var crossLength = Math.Sqrt(delta + Math.Pow(rect.V.Length, 2));

                    // When the difference of the other screen is very big, Inf or NaN values can appear
                    if (crossLength.IsNaNOrInfinity())
                        crossLength = 1000;
                    return crossLength;

                default:
                    // Any other appearance draws short ticks that end 15 units from the centre.
                    return 15d;
            }
        }
        private static Line3D CreateLine(Point3D startPoint, Point3D endPoint, Func<Point3D,Point3D> transform) => new()
        {
            Start = transform(startPoint),
            End = transform(endPoint),
        };

        private void UpdateRectangleThickness()
        {
            var pen = _sceneModel.LinePen;
            // Only the thickness is replaced; the current color and dash style are kept, and
            // UpdateStyle re-renders the scene.
            UpdateStyle(new Pen(pen.Color, pen.DashStyle, Annotation.Thickness));
        }
    }
}
