/*
 * Builds and recolours the scene line strip that draws a free-line drawing annotation on a 2D
 * scene. The constructor passes a scene model made by the static CreateSceneModel to the base
 * adapter. The measurement starts from the annotation's anchor positions. Both pens take the
 * annotation's RGB: a half-transparent width-4 outline and an opaque width-5 selection line.
 * Setting LineColor replaces both pens the same way, then renders.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Presentation.Common.Arguments;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.SceneModels;
using System.Windows.Media;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// Serves as an adapter for a line measurement using multiple points.
    /// </summary>
    public sealed class LineStripAnnotationAdapter : PointBasedMeasurementAdapter<IFreeLineDrawingAnnotationModel>
    {
        public LineStripAnnotationAdapter(Scene2D scene, IFreeLineDrawingAnnotationModel annotation, AnnotationAdapterDIArgs diArgs)
            : base(annotation, CreateSceneModel(annotation, scene), diArgs)
        {
        }

        /// <summary>
        /// Both parameters are object and are cast to the needed interface at each use, so an
        /// annotation lacking any of these interfaces makes a cast throw.
        /// </summary>
        private static SceneModelLineStrip CreateSceneModel(object annotation, object scene)
        {
            LineStripMeasurement measurement;
            // With no anchors the measurement starts empty; otherwise it takes each anchor's
            // Position in anchor order.
            if (!((IAnchoredAnnotationModel)annotation).MediaAnchors.Any())
            {
                measurement = new LineStripMeasurement();
            }
            else
            {
                measurement = new LineStripMeasurement(((IAnchoredAnnotationModel)annotation).MediaAnchors.Select(anchor => anchor.Position));
            }

            Pen outlinePen;
            {
                // Alpha 128 of 255 gives about half opacity with the same RGB; red (255,0,0)
                // becomes (128,255,0,0).
                var backgroundColor = System.Windows.Media.Color.FromArgb(128,
                    ((IContainsColor)annotation).Color.R,
                    ((IContainsColor)annotation).Color.G, ((IContainsColor)annotation).Color.B);
                outlinePen = new Pen(backgroundColor, ((IColoredLineAnnotationModel)annotation).Style, 4);
            }

            var sceneModelLineStrip = new SceneModelLineStrip(new SceneModelConfig<Scene2D>((Scene2D)scene), measurement, outlinePen)
            {
                IsVisible = !((IAnnotationModel)annotation).IsHidden
            };
            sceneModelLineStrip.SelectionLinePen = new Pen(System.Windows.Media.Color.FromArgb(255, ((IContainsColor)annotation).Color.R,
                ((IContainsColor)annotation).Color.G, ((IContainsColor)annotation).Color.B), ((IColoredLineAnnotationModel)annotation).Style, 5);
            return sceneModelLineStrip;
        }

        /// <inheritdoc />
        public override Color LineColor
        {
            set
            {
                var secondaryLineColor = value;
                // Color is a struct, so value is a copy here: the outline gets alpha 128, then
                // value is raised to 255 for the selection pen. Unlike CreateSceneModel, these
                // pens get no line style.
                secondaryLineColor.A = 128;
                SceneModel.LinePen = new Pen(secondaryLineColor, 4);
                value.A = 255;
                SceneModel.SelectionLinePen = new Pen(value, 5);
                Render();
            }
        }

    }
}
