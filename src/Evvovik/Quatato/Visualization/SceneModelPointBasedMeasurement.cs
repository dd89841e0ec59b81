/*
 * Scene models for point-based measurements. A generic base holds pens, text, visibility and
 * selection state and relays creation-finished events. A 3D model builds child models for the
 * line, each control point and an anchored text. It creates the children in its constructor, wires
 * them to one renderer group and one interactor group in OnActivate, and refreshes their pens,
 * visibility and text before each render. It also adds or drops point models as the measurement's
 * control points change. Selection follows the scene's selection controller, and Dispose undoes
 * the subscriptions and disposes the children.
 */
using Evvovik.Quatato.Utilities;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Measurement;
using Colors = System.Windows.Media.Colors;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;
using System;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModelPointBasedMeasurement<T> : SceneModel<T>, ISceneModelPointBasedMeasurement, ISelectable
       where T : Scene
    {
        protected SceneModelPointBasedMeasurement(SceneModelConfig<T> config) : base(config)
        {
            // New models start selected and draw with the selection pens until a selection change
            // clears the flag.
            IsSelected = true;
        }

        #region public properties
        
        /// <summary>
        /// The pen which is used to draw the point based measurement lines
        /// </summary>
        public Pen LinePen
        {
            get;
            set;
        }
        /// <summary>
        /// The pen which is used to draw the point based measurement control points from the current active measurement
        /// </summary>
        public Pen SelectionControlPointPen
        {
            get;
            set;
        }
        /// <summary>
        /// The pen which is used to draw the point based measurement lines from the current active measurement
        /// </summary>
        public Pen SelectionLinePen
        {
            get;
            set;
        }
        /// <summary>
        /// The LineRenderMode which is used to render the p-b-m line
        /// </summary>
        public LineRenderMode LineRenderMode
        {
            get;
            set;
        }
        /// <summary>
        /// The pen which is used to draw control points
        /// </summary>
        public Pen PointPen
        {
            get;
            set;
        }


        /// <summary>
        /// Text which shows the distance or angle 
        /// </summary>
        public Text3D Text
        {
            get;
            set;
        }
        /// <summary>
        /// model visibility (if model is not visible no overlays will be created)
        /// </summary>
        public bool IsVisible { get; set; }

        public virtual void StartInteraction()
        {
        }
        public virtual void Finish() { }

        public ControlPointRenderModeEnum ControlRenderMode
        {
            get; set;
        }

        #endregion

        #region private properties

        public bool IsSelected
        {
            get; set;
        }

        #endregion
        public IList<Point3D> Points
        {
            // Builds a new list on every get; changes to that list do not reach the measurement.
            get { return Measurement.Points.ToList(); }
        }

        public PointBasedMeasurement Measurement
        {
            get;
            protected set;
        }

        protected List<SceneModelPoint> PointList
        {
            get;
            set;
        }
        protected SceneModelLine Line
        {
            get;
            set;
        }

        public bool HitTest(Point point, double tolerance)
        {
            // Delegates to Line, which subclasses must set before any hit test.
            return Line.HitTest(point, tolerance);
        }

        protected void SelectionControllerSelectionChanged(SelectionController controller)
        {
            IsSelected = controller.IsObjectSelected(Measurement);

            // A measurement the user picked in the scene asks its owner to select it.
            if (IsSelected)
            {
                SelectionRequest?.Invoke();
            }
        }

        public event Action SelectionRequest;

        private EventHandler _interactionFinished;
        private EventHandler _interactionCancelled;
        private bool _isCreationFinishedObserved;

        /// <summary>
        /// Raised when the user finished drawing the measurement and it has enough control points.
        /// </summary>
        public event EventHandler InteractionFinished
        {
            // Adding a handler also subscribes to the measurement's event, if that has not
            // happened yet.
            add { ObserveCreationFinished(); _interactionFinished += value; }
            remove { _interactionFinished -= value; }
        }

        /// <summary>
        /// Raised when the drawing of the measurement ended without enough control points.
        /// </summary>
        public event EventHandler InteractionCancelled
        {
            add { ObserveCreationFinished(); _interactionCancelled += value; }
            remove { _interactionCancelled -= value; }
        }

        /// <summary>
        /// Subscribes to the measurement at most once, on the first handler added while Measurement
        /// is set. Handlers added while Measurement is null are stored and wait for a later add.
        /// </summary>
        private void ObserveCreationFinished()
        {
            if (_isCreationFinishedObserved || Measurement == null)
                return;

            _isCreationFinishedObserved = true;
            // Finished or cancelled is decided when the event fires, from CanBeFinished at that
            // moment.
            Measurement.CreationFinishedEvent += (sender, args) =>
                (Measurement.CanBeFinished ? _interactionFinished : _interactionCancelled)?.Invoke(this, EventArgs.Empty);
        }

        Scene ISceneModelInteractive.Scene => Scene;

        void ISceneModelInteractive.Activate()
        {
            Activate();
        }

        void ISceneModelInteractive.Deactivate()
        {
            Deactivate();
        }

        Scene ISceneModelPointBasedMeasurement.Scene
        {
            get { return Scene; }
        }

        public Point3D Position
        {
            get
            {
                // Reads and writes of Position go straight to the measurement.
                return Measurement.Position;
            }
            set
            {
                Measurement.Position = value;
            }
        }

        void ISceneModelPointBasedMeasurement.Activate()
        {
            Activate();
        }

        void ISceneModelPointBasedMeasurement.Deactivate()
        {
            Deactivate();
        }

        public object TargetDomainObject
        {
            get { return Measurement; }
        }
    }

    public class SceneModelPointBasedMeasurement3D : SceneModelPointBasedMeasurement<Scene3D>, IPoint3DList, IPosition3D, ISelectableSceneModel, IHitTestPoint2D
    {
        private readonly SceneModelAnchoredText _anchoredText;
        private readonly SceneModelConfigFactory<Scene> _configFactory;
        private InteractorGroup _interactorGroup;
        public SceneModelPointBasedMeasurement3D(SceneModelConfig<Scene3D> config, PointBasedMeasurement measurement) : base(config)
        {
            if (measurement == null)
                throw new System.ArgumentNullException("measurement");
            // The model follows additions and removals of control points through these two
            // handlers.
            Measurement = measurement;
            Measurement.ControlPointAddedEvent += Measurement_ControlPointAddedEvent;
            Measurement.ControlPointRemovedEvent += Measurement_ControlPointRemovedEvent;
            EnableInteracting = true;

            // Default pens: yellow for normal lines and points, red lines and light yellow points
            // when selected.
            LinePen = new Pen(Colors.Yellow, 3);
            PointPen = new Pen(Colors.Yellow, 5);
            SelectionLinePen = new Pen(Colors.Red, 3);
            SelectionControlPointPen = new Pen(Colors.LightYellow, 6);
            // Points start in a mode that does not render them; the mode is handed to each point
            // on activation and when a point is added.
            ControlRenderMode = ControlPointRenderModeEnum.NotRenderedControlPoints;
            LineRenderMode = LineRenderMode.PerspectiveCorrectedQuadLine;

            // Text style only; OnBeginRendering copies colour, size and typeface into the anchored
            // text on every render.
            Text = new Text3D
                {
                    Color = new ArgbColor(Colors.White),
                    Typeface = new System.Windows.Media.Typeface("Arial"),
                    Size = PresentationConfiguration.AnnotationFontSize
                };

            // Each child model takes the next config from this factory: Line first, then one per
            // control point, then the text.
            _configFactory = new SceneModelConfigFactory<Scene>(config.Scene);
            Line = new SceneModelLine(_configFactory.GetNext(), this);
            PointList = new List<SceneModelPoint>();

            // Iterating the measurement yields its control points in order, and each gets one
            // point model.
            foreach (var controlPoint in Measurement)
            {
                PointList.Add(new SceneModelPoint(_configFactory.GetNext(), controlPoint, p => true));
            }

            // Starts hidden; OnBeginRendering shows it once the measurement has points.
            _anchoredText = new SceneModelAnchoredText(_configFactory.GetNext(), this) { IsVisible = false };

            // Removed again in Dispose.
            Scene.Selection.SelectionChanged += SelectionControllerSelectionChanged;
            IsVisible = true;
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;
            // Undoes the constructor's three subscriptions before disposing the children.
            Measurement.ControlPointAddedEvent -= Measurement_ControlPointAddedEvent;
            Measurement.ControlPointRemovedEvent -= Measurement_ControlPointRemovedEvent;
            Scene.Selection.SelectionChanged -= SelectionControllerSelectionChanged;
            Line.Dispose();
            _anchoredText.Dispose();

            foreach (var point in PointList)
            {
                point.Dispose();
            }
        }

        protected override void OnActivate()
        {
            
            // One renderer group and one interactor group collect all the children, so this model
            // adds just one of each.
            var rendererGroup = new RendererGroupList<Scene3D>(RendererPriority,Scene);
            var interactorGroup = new InteractorGroup(new PriorityInfo(1), Scene);
            // Kept for control points added later while the model is active.
            _interactorGroup = interactorGroup;

            // Children join the groups through these target assignments, made before they are
            // activated.
            _anchoredText.TargetRendererGroup = rendererGroup;

            Line.TargetRendererGroup = rendererGroup;
            Line.TargetInteractorGroup = interactorGroup;
            Line.HitTestMode = HitTestMode.HitTestWithPoint;
            // Copied here at activation only.
            Line.EnableInteracting = EnableInteracting;
            AddInteractor(interactorGroup);
            AddRenderer(rendererGroup);

            // Children are activated after both groups have been added to this model.
            Line.Activate();
            _anchoredText.Activate();

            foreach (var point in PointList)
            {
                point.TargetRendererGroup = rendererGroup;
                point.TargetInteractorGroup = interactorGroup;
                point.ControlRenderMode = ControlRenderMode;
                point.Activate();
            }

        }

        protected override void OnBeginRendering(object sender, System.EventArgs e)
        {
            // Line and text show only when the model is visible and the measurement has at least
            // one point.
            Line.IsVisible = IsVisible && Measurement.Any();
            // Pens are chosen on each render, so a selection change shows at the next render.
            Line.LinePen = (IsSelected) ? SelectionLinePen : LinePen;
            Line.LineRenderMode = LineRenderMode;

            _anchoredText.IsVisible = IsVisible && Measurement.Any();
            // The measurement text is read on every render, so it shows the latest values.
            _anchoredText.Text.Text = Measurement.MeasurementText;
            _anchoredText.Text.Color = Text.Color;
            _anchoredText.Text.Size = Text.Size;
            _anchoredText.Text.Typeface = Text.Typeface;

            foreach (var point in PointList)
            {
                // Each render activates or deactivates every point to follow IsVisible.
                if (IsVisible)
                {
                    point.Pen = (IsSelected) ? SelectionControlPointPen : PointPen;
                    point.Activate();
                }
                else
                {
                    point.Deactivate();
                }
            }
        }

        protected override void OnDeactivate()
        {
            // Deactivates every child, mirroring OnActivate.
            Line.Deactivate();
            _anchoredText.Deactivate();
            foreach (var point in PointList)
            {
                point.Deactivate();
            }
        }

        private void Measurement_ControlPointAddedEvent(object sender, ControlPointEventArgs e)
        {
            // The new point takes its render mode from the current setting. When active it joins
            // the renderer group and the interactor group.
            var newPoint = new SceneModelPoint(_configFactory.GetNext(), Measurement[e.AddedIndex], p => true);
            newPoint.ControlRenderMode = ControlRenderMode;
            PointList.Add(newPoint);

            // While inactive, the new point waits for the next OnActivate, which wires every point
            // in PointList.
            if (IsActive)
            {
                // Index 0 is the renderer group from OnActivate, the only renderer this class
                // adds.
                newPoint.TargetRendererGroup = (RendererGroupList)m_Renderers[0];
                newPoint.TargetInteractorGroup = _interactorGroup;
                newPoint.Activate();
            }          
        }

        private void Measurement_ControlPointRemovedEvent(object sender, System.EventArgs e)
        {
            // Removal is ignored when no point model remains. Otherwise the point model at the
            // removed control point's index is dropped, as the models follow the points' order.
            if (PointList.Count > 0)
            {
                // Example: with three point models and an index of 1, the middle model is
                // deactivated, disposed and removed, leaving two; without ControlPointEventArgs
                // the last model is removed.
                var removeIndex = e is ControlPointEventArgs args ? args.AddedIndex : PointList.Count - 1;
                PointList[removeIndex].Deactivate();
                PointList[removeIndex].Dispose();
                PointList.RemoveAt(removeIndex);
            }
        }
        
    }
}
