/*
 * Connects an anchored annotation model to a point-based measurement drawn in a scene. Two-way
 * sync runs through the listener and scene events: annotation color, thickness, visibility,
 * selection and focus changes are pushed into the scene model, while control points added or
 * removed in a 2D slice scene, label moves and scene selection changes are written back into the
 * annotation. Start begins interactive creation and calls the supplied callback once when the
 * measurement reports creation finished. Deactivation unhooks events, hands interaction back to
 * the select context, disposes the scene model and re-renders.
 */
namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.Types;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Visualization;
    using System;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Color = System.Windows.Media.Color;
    using SimpleRay3D = VelnoLin.Tools.Types.SimpleRay3D;

    public abstract class PointBasedMeasurementAdapter : AnnotationAdapter, IPointBasedMeasurementAdapter
    {
        private readonly Scene _scene;
        private bool _started;
        private Action _measurementFinishedAction;
        private EventHandler<ControlPointEventArgs> _controlPointAddedHandler;
        private EventHandler _controlPointRemovedHandler;
        private EventHandler<Point3D> _textPositionChangedHandler;

        protected PointBasedMeasurementAdapter(IAnchoredAnnotationModel annotation, ISceneModelPointBasedMeasurement sceneModel, INotifyPropertyChangedListener listener)
            : base(annotation, listener)
        {
            _scene = sceneModel.Scene;
            SceneModel = sceneModel;
            _scene.Selection.AddObjectToSelectables(sceneModel.Measurement);

            // This calls the derived class's own private AttachChangeListener, which wires Color
            // and Thickness; the base constructor has already wired IsHidden, IsSelected and
            // IsFocused.
            AttachChangeListener();
            RegisterOnPropertyChanges(annotation);
            SceneModel.Activate();
        }

        public string MeasurementText => SceneModel.Measurement.MeasurementText;

        public virtual Color LineColor
        {
            get => (Color)SceneModel.LinePen.Color;
            set
            {
                // Pens are rebuilt rather than edited, keeping the current thickness; the
                // selection pen always uses thickness 5 whatever LineThickness is.
                SceneModel.LinePen = new Evvovik.Quatato.Utilities.Pen(value, LineThickness);
                SceneModel.SelectionLinePen = new Evvovik.Quatato.Utilities.Pen(value, 5);

                Render();
            }
        }

        public virtual double LineThickness
        {
            get => SceneModel.LinePen.Thickness;
            set
            {
                // The new pen keeps the current LineColor, so color and thickness can be changed
                // independently.
                SceneModel.LinePen = new Evvovik.Quatato.Utilities.Pen(LineColor, value);
                SceneModel.SelectionLinePen = new Evvovik.Quatato.Utilities.Pen(LineColor, 5);

                Render();
            }
        }

        internal ISceneModelPointBasedMeasurement SceneModel { get; }

        public bool TryFinish()
        {
            // Finish is always attempted; the return value only reports CanBeFinished afterwards,
            // so false means the measurement could not yet be completed.
            SceneModel.Finish();
            return SceneModel.Measurement.CanBeFinished;
        }

        public void Start(Action measurementFinished)
        {
            // A second call is ignored, so the first callback stays in place and the event is not
            // subscribed twice.
            if (_started)
            {
                return;
            }

            _started = true;

            _measurementFinishedAction = measurementFinished;
            SceneModel.Measurement.CreationFinishedEvent += MeasurementCreationFinishedEvent;

            _scene.Selection.AddObjectToSelectables(SceneModel.Measurement);
            _scene.Selection.SelectObject(SceneModel.Measurement);
            SceneModel.StartInteraction();
        }

        protected void MeasurementCreationFinishedEvent(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so the callback runs at most once per Start.
            SceneModel.Measurement.CreationFinishedEvent -= MeasurementCreationFinishedEvent;
            _measurementFinishedAction.InvokeIfNotNull();
        }

        public override void SetVisibility(bool visibility)
        {
            SceneModel.IsVisible = visibility;
            Render();
        }

        public override void SetSelected(bool isSelected)
        {
            if (isSelected)
            {
                _scene.Selection.AddObjectToSelectables(SceneModel.Measurement);
                _scene.Selection.SelectObject(SceneModel.Measurement);
                _scene.RenderScene();
            }
            else
            {
                // Deselecting does not render the scene, unlike the selecting branch.
                _scene.Selection.DeselectObject(SceneModel.Measurement);
            }
        }

        public override void FocusAnnotation()
        {
            var annotationModel = (IAnchoredAnnotationModel)Annotation;
            // The centre calculation reads MediaAnchors[0], so an annotation without anchors
            // cannot be focused.
            if (annotationModel.MediaAnchors.Count <= 0)
            {
                return;
            }

            // Focus targets the centre of the anchors' bounding box, looking along the first
            // anchor's normal.
            annotationModel.AnnotatedObject.SetDisplayFocus(new SimpleRay3D(GetCenterOfAnnotation(annotationModel),
                                                                            annotationModel.MediaAnchors[0].Normal));
            // Clearing the flag after focusing means the next request to focus sets IsFocused to
            // true again, which is again a change the listener sees.
            annotationModel.IsFocused = false;
        }

        public override void OnDeactivateOverride()
        {
            SceneModel.Measurement.CreationFinishedEvent -= MeasurementCreationFinishedEvent;
            _scene.Selection.SelectionChanged -= OnSelectionChanged;

            _scene.Selection.RemoveObjectFromSelectables(SceneModel.Measurement);
            // Interaction is returned to the select context so the scene no longer feeds input to
            // this measurement.
            _scene.Interaction.Context.Current = InteractionContexts.SelectContext;
            SceneModel.Deactivate();
            SceneModel.Dispose();
            Render();
        }

        internal void Render()
        {
            _scene.RenderScene();
        }

        protected void RegisterOnPropertyChanges(IAnchoredAnnotationModel annotation)
        {
            // The handlers are built as closures over the annotation and kept in fields, because
            // only the same delegate instances can be removed in DeregisterOnPropertyChanges.
            SceneModel.Measurement.ControlPointAddedEvent += _controlPointAddedHandler = OnControlPointAddedEvent(annotation);
            SceneModel.Measurement.ControlPointRemovedEvent += _controlPointRemovedHandler = OnControlPointRemovedEvent(annotation);
            _scene.Selection.SelectionChanged += OnSelectionChanged;

            if (SceneModel is SceneModelPointBasedMeasurement2DSlice sceneModelSlice)
            {
                // Label position syncing applies only to 2D slice scene models; if the annotation
                // is not an ILabeledAnnoation, the handler receives null and ignores every move.
                sceneModelSlice.Text.PositionChangedEvent += _textPositionChangedHandler = OnTextPositionChanged(annotation as ILabeledAnnoation);
            }
        }

        protected virtual void DeregisterOnPropertyChanges(IAnchoredAnnotationModel annotation)
        {
            SceneModel.Measurement.ControlPointAddedEvent -= _controlPointAddedHandler;
            SceneModel.Measurement.ControlPointRemovedEvent -= _controlPointRemovedHandler;
            _scene.Selection.SelectionChanged -= OnSelectionChanged;

            if (SceneModel is SceneModelPointBasedMeasurement2DSlice sceneModelSlice)
            {
                sceneModelSlice.Text.PositionChangedEvent -= _textPositionChangedHandler;
            }
        }

        private static Point3D GetCenterOfAnnotation(IAnchoredAnnotationModel annotationModel)
        {
            // The box starts as a zero-size box at the first anchor and grows to contain each
            // further anchor. Example: anchors (0,0,0) and (4,2,0) give location (0,0,0) and size
            // (4,2,0), so the centre is (2,1,0).
            Rect3D bounds = new Rect3D(annotationModel.MediaAnchors[0].Position, new Size3D());
            for (int i = 1; i < annotationModel.MediaAnchors.Count; i++)
            {
                bounds.Union(annotationModel.MediaAnchors[i].Position);
            }

            double xrc = bounds.Location.X + bounds.SizeX / 2;
            double yrc = bounds.Location.Y + bounds.SizeY / 2;
            double zrc = bounds.Location.Z + bounds.SizeZ / 2;

            return new Point3D(xrc, yrc, zrc);
        }

        private EventHandler OnControlPointRemovedEvent(IAnchoredAnnotationModel annotation)
        {
            return (sender, args) =>
            {
                // Anchors are only kept in step with control points when the scene is a 2D slice.
                if (!(_scene is Scene2DSlice scene))
                {
                    return;
                }

                // The index comes from AddedIndex on the event arguments, and rotation is reset to
                // zero after removal.
                annotation.MediaAnchors.RemoveAt(((ControlPointEventArgs)args).AddedIndex);
                annotation.Rotation = new VelnoLin.Tools.Extensions.Rotation(0, 0, 0);
            };
        }

        private EventHandler<ControlPointEventArgs> OnControlPointAddedEvent(IAnchoredAnnotationModel annotation)
        {
            return (sender, args) =>
            {
                if (!(_scene is Scene2DSlice scene))
                {
                    return;
                }

                // Each new anchor takes the control point's position and the slice plane's normal,
                // and the annotation's rotation is taken from the slice's U and V angles.
                annotation.MediaAnchors.Add(new MediaAnchor(args.AddedControlPoint.Position, scene.ProjectionPlane.DirN));
                annotation.Rotation = new VelnoLin.Tools.Extensions.Rotation(scene.RotationAngle.U, scene.RotationAngle.V, 0);
            };
        }

        private EventHandler<Point3D> OnTextPositionChanged(ILabeledAnnoation annotation)
        {
            return (sender, args) =>
            {
                if (annotation != null)
                {
                    annotation.TextPosition = args;
                }
            };
        }

        private void OnSelectionChanged(SelectionController controller)
        {
            // Selection is true only when the scene has selected this exact measurement object, so
            // selecting anything else clears it; the IsSelected change then reaches SetSelected
            // through the base listener.
            Annotation.IsSelected = ReferenceEquals(controller.SelectedObject, SceneModel.Measurement);
        }

        private void AttachChangeListener()
        {
            // Wiring happens only when the annotation is an IAnchoredAnnotationModel; color and
            // thickness changes are applied through the LineColor and LineThickness setters, which
            // also re-render.
            Annotation.InvokeIfTypeIs<IAnchoredAnnotationModel>((annotation) =>
            {
                Listener.Attach(annotation, x => x.Color, () => LineColor = annotation.Color);
                Listener.Attach(annotation, x => x.Thickness, () => LineThickness = annotation.Thickness);
            });
        }
    }
}
