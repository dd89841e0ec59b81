/*
 * Links an anchored widget annotation to a point-based measurement scene model and keeps the two
 * in step in both directions. Activation sets default pens, ties the annotation's Color and
 * Thickness to those pens, and subscribes to the measurement's control-point events and, for 2D
 * slice measurements, to the label position event. Control points added or removed in a 2D scene
 * are copied into the annotation's media anchors. Focusing moves the annotated media frame's
 * display so that the anchors come into view. RegisterOnPropertyChanges and
 * DeregisterOnPropertyChanges are meant to be called as a pair.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;
using Pen = Evvovik.Quatato.Utilities.Pen;
using Rotation = VelnoLin.Tools.Extensions.Rotation;
using SimpleRay3D = VelnoLin.Tools.Types.SimpleRay3D;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public abstract class PointBasedMeasurementAdapter<T> : WidgetAnnotationAdapter<T, ISceneModelPointBasedMeasurement>, IPointBasedMeasurementAdapter<T>
        where T : class, IAnchoredAnnotationModel, IWidgetAnnotationModel
    {
        /// <summary>
        /// Keeps the exact delegate that was subscribed. A new lambda from OnTextPositionChanged
        /// would not match it, so unsubscribing needs this stored instance.
        /// </summary>
        private EventHandler<Point3D> textPositionChangedHandler;

        protected PointBasedMeasurementAdapter(T annotation, ISceneModelPointBasedMeasurement sceneModel, AnnotationAdapterDIArgs diArgs) : base(annotation, sceneModel, diArgs)
        {
        }

        /// <summary>
        /// The cast throws if the scene model does not implement ISceneModelInteractive.
        /// </summary>
        private Scene Scene => ((ISceneModelInteractive) SceneModel).Scene;

        protected override internal void OnBeforeActivate()
        {
            // The pens get their default thicknesses before the listeners are attached, so later
            // color or thickness pushes rebuild pens from these values.
            InitSceneModel();

            AttachChangeListener();

            RegisterOnPropertyChanges();
        }

        public string MeasurementText => SceneModel.Measurement.MeasurementText;

        public virtual Color LineColor
        {
            get => (Color)SceneModel.LinePen.Color;
            set
            {
                // Pens are built from a color and a thickness, so both pens are replaced. The
                // selection pen stays one unit thicker than the line pen.
                SceneModel.LinePen = new Pen(value, LineThickness);
                SceneModel.SelectionLinePen = new Pen(value, SelectionLineThickness);

                Render();
            }
        }

        public virtual double LineThickness
        {
            get => SceneModel.LinePen.Thickness;
            set
            {
                // LineColor still reads the old pen here, so only the thickness changes.
                SceneModel.LinePen = new Pen(LineColor, value);
                SceneModel.SelectionLinePen = new Pen(LineColor, SelectionLineThickness);

                Render();
            }
        }

        /// <summary>
        /// For example, a line thickness of 3 gives a selection thickness of 4, the same pair that
        /// InitSceneModel sets.
        /// </summary>
        protected double SelectionLineThickness => (LineThickness) + 1;

        public override void FocusAnnotation()
        {
            // Without anchors there is no centre to focus on.
            if (Annotation.MediaAnchors.Count <= 0)
                return;

            var midPoint = GetCenterOfAnnotation(Annotation);

            if (Annotation.AnnotatedObject is IMediaFrameRasterImageModel image)
            {
                // For raster images, the centre is converted from patient to projection
                // coordinates, and the ray uses the first anchor's normal.
                midPoint = Scene.PatientToProjection(midPoint);

                image.SetDisplayFocus(new SimpleRay3D(midPoint, Annotation.MediaAnchors[0].Normal));
            }

            var model = Annotation.AnnotatedObject as IMediaFrameVolSliceProjection;

            if (model != null)
            {
                // For volume slice projections, the centre and the first anchor's normal are
                // transformed by the volume's patient pose matrix.
                var intervalToPatient = ((IMediaFrameVolProjection)model).Volume.PatientPoseRelativeToDevice.ToMatrix();
                var normalTransformedUniformToPatient = intervalToPatient.Transform(Annotation.MediaAnchors[0].Normal);
                midPoint = intervalToPatient.Transform(midPoint);

                // The annotation counts as in the slice only when every anchor lies within 3 of
                // the effective slice plane.
                var isInSlice = Annotation.MediaAnchors.All(anchor =>
                    Math.Abs(DistanceComputation.PointPlane3D(anchor.Position, model.EffectiveSlice.P, model.EffectiveSlice.Normal)) <= 3);

                if (!isInSlice)
                {
                    // The first attempt focuses on the centre. If that fails, each anchor position
                    // is tried in turn until all anchors fit or none are left.
                    Annotation.AnnotatedObject.SetDisplayFocus(new SimpleRay3D(midPoint, normalTransformedUniformToPatient));

                    isInSlice = Annotation.MediaAnchors.All(anchor =>
                        Math.Abs(DistanceComputation.PointPlane3D(anchor.Position, model.EffectiveSlice.P, model.EffectiveSlice.Normal)) <= 3);

                    for (var i = 0; !isInSlice && i < Annotation.MediaAnchors.Count; i++)
                    {
                        Annotation.AnnotatedObject.SetDisplayFocus(new SimpleRay3D(Annotation.MediaAnchors[i].Position, normalTransformedUniformToPatient));

                        isInSlice = Annotation.MediaAnchors.All(anchor =>
                            Math.Abs(DistanceComputation.PointPlane3D(anchor.Position, model.EffectiveSlice.P, model.EffectiveSlice.Normal)) <= 3);
                    }
                }
            }

            // The focus request is cleared after the attempt, whether or not the anchors ended up
            // in the slice.
            Annotation.IsFocused = false;
        }

        internal void Render()
        {
            Scene.RenderScene();
        }

        protected void RegisterOnPropertyChanges()
        {
            // Control Point Events per Annotation changed
            SceneModel.Measurement.ControlPointAddedEvent += OnControlPointAddedEvent;
            SceneModel.Measurement.ControlPointRemovedEvent += OnControlPointRemovedEvent;

            if (SceneModel is SceneModelPointBasedMeasurement2DSlice scene2DImageSliceAnnotation)
            {
                textPositionChangedHandler = OnTextPositionChanged(Annotation as ILabeledAnnoation);
                scene2DImageSliceAnnotation.Text.PositionChangedEvent += textPositionChangedHandler;
            }
        }

        protected virtual void DeregisterOnPropertyChanges()
        {
            // Control Point Events per Annotation changed
            SceneModel.Measurement.ControlPointAddedEvent -= OnControlPointAddedEvent;
            SceneModel.Measurement.ControlPointRemovedEvent -= OnControlPointRemovedEvent;

            if (SceneModel is SceneModelPointBasedMeasurement2DSlice scene2DImageSliceAnnotation)
                scene2DImageSliceAnnotation.Text.PositionChangedEvent -= textPositionChangedHandler;
        }

        private static Point3D GetCenterOfAnnotation(IAnchoredAnnotationModel annotationModel)
        {
            // Starts a zero-size box at the first anchor and grows it to hold the rest. Anchors
            // (0,0,0) and (4,2,6) give the centre (2,1,3). At least one anchor is required, which
            // FocusAnnotation checks.
            Rect3D rect = new Rect3D(annotationModel.MediaAnchors[0].Position, new Size3D());

            for(var i = 1; i < annotationModel.MediaAnchors.Count; i++)
                rect.Union(annotationModel.MediaAnchors[i].Position);

            var x = rect.Location.X + rect.SizeX / 2;
            var y = rect.Location.Y + rect.SizeY / 2;
            var z = rect.Location.Z + rect.SizeZ / 2;

            return new Point3D(x, y, z);
        }

        /// <summary>
        /// The closure captures the annotation. If the annotation is not an ILabeledAnnoation, the
        /// argument is null and every position change is ignored.
        /// </summary>
        private static EventHandler<Point3D> OnTextPositionChanged(ILabeledAnnoation annotation)
        {
            return (sender, args) =>
            {
                if (annotation is null)
                    return;

                annotation.TextPosition = args;
            };
        }
        
        private void InitSceneModel()
        {
            // The defaults 3 and 4 keep the same one-unit gap that SelectionLineThickness uses.
            SceneModel.LinePen = new Pen(LineColor, 3);
            SceneModel.SelectionLinePen = new Pen(LineColor, 4);
        }

        /// <summary>
        /// Only acts in a Scene2D. It removes the anchor at the event's AddedIndex and resets the
        /// rotation to zero.
        /// </summary>
        private void OnControlPointRemovedEvent(object sender, EventArgs args)
        {
            if (Scene is Scene2D)
            {
                // The cast throws if the arguments are not ControlPointEventArgs.
                Annotation.MediaAnchors.RemoveAt(((ControlPointEventArgs)(object)args).AddedIndex);
                Annotation.Rotation = new Rotation(0, 0, 0);

                return;
            }
        }
        
        private void OnControlPointAddedEvent(object sender, ControlPointEventArgs args)
        {
            // The new anchor takes the projection plane's normal as its normal.
            if (Scene is Scene2D scene2D)
            {
                Annotation.MediaAnchors.Add(new MediaAnchor(args.AddedControlPoint.Position, scene2D.ProjectionPlane.DirN));
            }

            // This check is separate from the Scene2D check above, so a scene that matches both
            // runs both blocks.
            if (Scene is Scene2DSlice scene2DSlice)
            {
                // Only the U and V angles of the slice are kept, and the third component is zero.
                Annotation.Rotation = new Rotation(scene2DSlice.RotationAngle.U, scene2DSlice.RotationAngle.V, 0);
            }
        }

        private void AttachChangeListener()
        {
            // Changes to the annotation's Color and Thickness go through the pen setters, which
            // also re-render the scene.
            Listener.Attach(Annotation, annotation => annotation.Color, () => LineColor = Annotation.Color);

            Listener.Attach(Annotation, annotation => annotation.Thickness, () => LineThickness = Annotation.Thickness);
        }
    }
}
