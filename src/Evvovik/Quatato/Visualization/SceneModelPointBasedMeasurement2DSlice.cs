using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Evvovik.Quatato.Utilities;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModel visualizes a measurement in a 2D slice scene.
    /// </summary>
    /// <seealso cref="Evvovik.Quatato.Visualization.SceneModelPointBasedMeasurement{Evvovik.Quatato.Visualization.Scene2D}" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IPoint3DList" />
    /// <seealso cref="Evvovik.Quatato.Domain.IPosition3D" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IControlPointCreator" />
    /// <seealso cref="Evvovik.Quatato.Visualization.ISelectableSceneModel" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IHitTestPoint2D" />
    public class SceneModelPointBasedMeasurement2DSlice : 
        SceneModelPointBasedMeasurement<Scene2D>, 
        IPoint3DList, 
        IPosition3D,
        IControlPointCreator,
        ISelectableSceneModel,
        IHitTestPoint2D
    {
        /// <summary>
        /// The scene model configuration factory
        /// </summary>
        private readonly SceneModelConfigFactory<Scene> _sceneModelConfigFactory;

        /// <summary>
        /// The scene model line
        /// </summary>
        private readonly SceneModelAnchoredText _sceneModelAnchoredText;

        /// <summary>
        /// The action add
        /// </summary>
        private AddControlPointAction _actionAdd;

        /// <summary>
        /// The control point creator and mover
        /// </summary>
        private InteractorControlPointCreatorAndMover _controlPointCreatorAndMover;

        /// <summary>
        /// Indicates whether the measurement is being created.
        /// </summary>
        private bool _isCreating;

        /// <summary>
        /// The selection interactor.
        /// </summary>
        private InteractorSelection _selector;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelPointBasedMeasurement2DSlice"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="measurement">The measurement.</param>
        /// <param name="textPosition"></param>
        public SceneModelPointBasedMeasurement2DSlice(SceneModelConfig<Scene2D> config, PointBasedMeasurement measurement, Point3D textPosition = default(Point3D))
            : base(config)
        {
            if (measurement == null)
            {
                throw new ArgumentNullException(nameof(measurement));
            }

            // The handlers registered below keep PointList in step with the measurement; the
            // creation-finished handler removes itself when it runs.
            Measurement = measurement;

            // Register to events on measurement that affect rendering and interaction
            Measurement.ControlPointAddedEvent += MeasurementControlPointAddedEvent;
            Measurement.ControlPointRemovedEvent += MeasurementControlPointRemovedEvent;
            Measurement.CreationFinishedEvent += MeasurementCreationFinishedEvent;

            //initialize properties
            _isCreating = Measurement.Count == 0;
            EnableInteracting = true;
            LinePen = new Pen(new ArgbColor(Colors.Yellow), 1);
            PointPen = new Pen(new ArgbColor(Colors.Yellow), 5);
            SelectionLinePen = new Pen(new ArgbColor(Colors.Red), 3);
            SelectionControlPointPen = new Pen(new ArgbColor(Colors.LightYellow), 6);

            ControlRenderMode = ControlPointRenderModeEnum.Square;
            LineRenderMode = LineRenderMode.Devices;

            Text = new Text3D
            {
                Color = new ArgbColor(Colors.White),
                Typeface = new Typeface("Arial"),
                Size = PresentationConfiguration.AnnotationFontSize,
            };

            // Each control point takes its config from this factory through GetNext, so every
            // point gets its own priorities.
            _sceneModelConfigFactory = new SceneModelConfigFactory<Scene>(config.Scene, 2.0, 2.0);

            // One scene model per existing control point; each uses CanSetLastPointPosition to
            // refuse moves onto another point.
            PointList = new List<SceneModelPoint>(Measurement.Select(point => new SceneModelPoint(_sceneModelConfigFactory.GetNext(), point, CanSetLastPointPosition) { ControlRenderMode = ControlRenderMode }));

            // create label
            var configLine = new SceneModelConfig<Scene>(config.Scene, new PriorityInfo(1.0), new PriorityInfo(measurement.MaxControlPoints + 1.0));
            _sceneModelAnchoredText = new SceneModelAnchoredText(configLine, this)
            {
                Alignment = CornerPosition.BottomCenter,
                AlignmentMargin = new Thickness(3.0, 3.0, 3.0, 3.0)
            };
            // the first creation is made in scene ...before node is binded
            if (measurement.Points.Any())
            {
                // A default (all-zero) text position means none was given, so the label stays on
                // the anchor.
                if (textPosition != default(Point3D))
                {
                    _sceneModelAnchoredText.Position = textPosition;
                }
            }
            // create lines
            var configAnchoredText = new SceneModelConfig<Scene>(config.Scene, new PriorityInfo(measurement.MaxControlPoints + 1.0), new PriorityInfo(1.0));
            Line = new SceneModelLine(configAnchoredText, this);

            // register to selection changed event
            Scene.Selection.SelectionChanged += SelectionControllerSelectionChanged;

            IsVisible = true;
        }

        /// <summary>
        /// Determines whether this instance can be finished.
        /// </summary>
        /// <returns></returns>
        public bool CanBeFinished => Measurement.CanBeFinished;

        /// <summary>
        /// Determines whether this instance is complete.
        /// </summary>
        /// <returns></returns>
        public bool IsComplete => Measurement.Count >= Measurement.MaxControlPoints;

        /// <summary>
        /// Removes the last control point.
        /// </summary>
        public void RemoveLastControlPoint()
        {
            // remove last point from model and measurement array
            Measurement.RemoveAt(Measurement.Count - 1);
        }

        /// <summary>
        /// Adds the specified point.
        /// </summary>
        /// <param name="point">The point.</param>
        public void Add(Point3D point)
        {
            _actionAdd = new AddControlPointAction(Measurement, point);
            _actionAdd.Do();
        }

        /// <summary>
        /// Finishes the interaction / creation finished
        /// </summary>
        public override void Finish()
        {
            Scene.Interaction.Context.Current = InteractionContexts.SelectContext;

            // in case last point set is not inside of client area remove it!!!
            if (!IsInClientArea(Scene.PatientToCanvas(Measurement.Last().Position)))
            {
                RemoveLastControlPoint();
            }

            // Raising this event runs MeasurementCreationFinishedEvent, which swaps the creator
            // interactor back for the selector.
            Measurement.RaiseCreationFinishedEvent();
        }

        /// <summary>
        /// Determines whether [is in client area] [the specified point].
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>
        ///   <c>true</c> if [is in client area] [the specified point]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsInClientArea(Point point)
        {
            var renderRect = new Rect(new Point(), Scene.RenderDevice.CurrentCanvasDimension);
            return renderRect.Contains(point);
        }

        /// <summary>
        /// Determines whether this instance can set last point position; Also it checks if the last point is not too close to an allready set point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>
        ///   <c>true</c> if this instance can set last point position; otherwise, <c>false</c>.
        /// </returns>
        public bool CanSetLastPointPosition(Point3D point)
        {
            // During creation the last point is the one being placed, so it is left out of the
            // comparison; each other point must be more than 0.1 away. Example: 3 points while
            // creating compares only the first two.
            return Points.Take(Points.Count - (_isCreating ? 1 : 0)).All(p => (p - point).Length > 0.1);
        }

        /// <summary>
        /// Sets the last point position.
        /// </summary>
        /// <param name="point">The point.</param>
        public void SetLastPointPosition(Point3D point)
        {
            Measurement.Last().Position = point;
        }

        /// <summary>
        /// Dispose any resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first; child models and the selection handler are released only
            // on explicit disposal.
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            Measurement.ControlPointAddedEvent -= MeasurementControlPointAddedEvent;
            Measurement.ControlPointRemovedEvent -= MeasurementControlPointRemovedEvent;
            Measurement.CreationFinishedEvent -= MeasurementCreationFinishedEvent;
            Scene.Selection.SelectionChanged -=  SelectionControllerSelectionChanged;
            Line.Dispose();
            _sceneModelAnchoredText.Dispose();
            foreach (var point in PointList)
            {
                point.Dispose();
            }
        }

        /// <summary>
        /// Called when activate.
        /// </summary>
        protected override void OnActivate()
        {
            //Init renderer and interactor group
            var groups = new RendererGroupList<Scene2D>(Priorities.Renderers[GetType()], Scene);
             // Renderers and interactors of all child models share these two groups, so they are
             // ordered and promoted together with the measurement.
             groups.BindPromoter(Measurement);
            var interactorGroup = new InteractorGroup(Priorities.Interactors[GetType()], Scene);
            interactorGroup.BindPromoter(Measurement);

            _sceneModelAnchoredText.TargetRendererGroup = groups;
            _sceneModelAnchoredText.TargetInteractorGroup = interactorGroup;
            _sceneModelAnchoredText.EnableInteracting = EnableInteracting;

            Line.TargetRendererGroup = groups;
            Line.TargetInteractorGroup = interactorGroup;
            Line.EnableInteracting = EnableInteracting;
            Line.HitTestMode = HitTestMode.HitTestWithPoint;

            AddInteractor(interactorGroup);
            AddRenderer(groups);
            // The line is activated before the points and the label, so it joins the shared groups
            // first.
            Line.Activate();
            foreach (var point in PointList)
            {
                point.TargetRendererGroup = groups;
                point.TargetInteractorGroup = interactorGroup;
                point.EnableInteracting = EnableInteracting;
                point.ControlRenderMode = ControlRenderMode;
                point.Activate();
            }

            _sceneModelAnchoredText.Activate();

            if (!EnableInteracting)
            {
                return;
            }

            //register point creator and mover interactor and remove selector
            _selector = new InteractorSelection(new PriorityInfo(10000), Scene);
            AddInteractor(_selector);
        }

        /// <summary>
        /// Starts the interaction.
        /// </summary>
        public override void StartInteraction()
        {
            //Register creator and mover if not complete
            if (!IsComplete)
            {
                // Creation and selection use the same priority; the selector is removed so only
                // the creator handles input until creation finishes.
                _controlPointCreatorAndMover = new InteractorControlPointCreatorAndMover(new PriorityInfo(10000), Scene, this, Measurement.ToCursor());
                RemoveInteractor(_selector);
                AddInteractor(_controlPointCreatorAndMover);
            }
        }

        /// <summary>
        /// The last point does not belong to the plane so it is emitted. 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnBeginRendering(object sender, EventArgs e)
        {
            // Line, label and points share one visibility rule, so a measurement off the current
            // slice is hidden as a whole.
            var isLineVisible = IsLineVisible() && IsVisible;
            Line.IsVisible = isLineVisible;
            Line.LinePen = IsSelected ? SelectionLinePen : LinePen;
            Line.LineRenderMode = LineRenderMode;

            _sceneModelAnchoredText.IsVisible = isLineVisible;
            _sceneModelAnchoredText.Text.Text = Measurement.MeasurementText;
            _sceneModelAnchoredText.Text.Color = Text.Color;
            _sceneModelAnchoredText.Text.Size = Text.Size;
            _sceneModelAnchoredText.Text.Typeface = Text.Typeface;

            foreach (var point in PointList)
            {
                if (isLineVisible)
                {
                    point.Pen = IsSelected ? SelectionControlPointPen : PointPen;
                    // Activate is called on every frame while visible, so repeated calls must be
                    // harmless to an already active point.
                    point.Activate();
                }
                else
                {
                    point.Deactivate();
                }
                
            }
        }

        /// <summary>
        /// Called when deactivate.
        /// </summary>
        protected override void OnDeactivate()
        {
            Line.Deactivate();
            _sceneModelAnchoredText.Deactivate();
            foreach (var point in PointList)
            {
                point.Deactivate();
            }
        }

        /// <summary>
        /// Determines whether line is visible.
        /// </summary>
        /// <returns></returns>
        private bool IsLineVisible()
        {
            // Every point must lie within 3.0 of the projection plane; an empty measurement is
            // never shown.
            return Points.Count != 0 && 
                Points.All(point => Math.Abs(DistanceComputation.PointPlane3D(point, Scene.ProjectionPlane.P, Scene.ProjectionPlane.DirN)) <= 3.0);
        }

        /// <summary>
        /// Handles the <see cref="E:ControlPointAddedEvent" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ControlPointEventArgs"/> instance containing the event data.</param>
        private void MeasurementControlPointAddedEvent(object sender, ControlPointEventArgs e)
        {
            var sceneModel = new SceneModelPoint(_sceneModelConfigFactory.GetNext(), Measurement[e.AddedIndex], CanSetLastPointPosition);
            PointList.Add(sceneModel);

            if (IsActive)
            {
                // The first renderer and interactor registered in OnActivate are the shared
                // groups, so new points join them.
                sceneModel.TargetRendererGroup = (RendererGroupList)m_Renderers[0];
                sceneModel.TargetInteractorGroup = (InteractorGroup)m_Interactors[0];
                sceneModel.ControlRenderMode = ControlRenderMode;
                sceneModel.EnableInteracting = EnableInteracting;
                sceneModel.Activate();
            }
        }

        /// <summary>
        /// Handles the <see cref="E:ControlPointRemovedEvent" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MeasurementControlPointRemovedEvent(object sender, EventArgs e)
        {
            var controlPointEventArgs = e as ControlPointEventArgs;
            if (controlPointEventArgs == null)
            {
                return;
            }

            // The removed point is found by exact position, so two points at the same spot cannot
            // be told apart and the first match is removed.
            var firstOrDefault = PointList.FirstOrDefault(i => Math.Abs((i.ReferencePoint - controlPointEventArgs.AddedControlPoint.Position).Length) < Double.Epsilon);
            if (firstOrDefault == null)
            {
                return;
            }
            firstOrDefault.Deactivate();
            firstOrDefault.Dispose();
            PointList.Remove(firstOrDefault);
        }

        /// <summary>
        /// Handles the <see cref="E:CreationFinishedEvent" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void MeasurementCreationFinishedEvent(object sender, EventArgs e)
        {
            // The handler unsubscribes itself so it runs at most once.
            Measurement.CreationFinishedEvent -= MeasurementCreationFinishedEvent;

            if (_controlPointCreatorAndMover == null)
            {
                return;
            }
            // remove mover and creator and activate selector
            RemoveInteractor(_controlPointCreatorAndMover);
            _controlPointCreatorAndMover = null;
            _isCreating = false;

            // The selector comes back only when the measurement can be finished.
            if (Measurement.CanBeFinished)
            {
                AddInteractor(_selector);
            }
        }
    }
}
