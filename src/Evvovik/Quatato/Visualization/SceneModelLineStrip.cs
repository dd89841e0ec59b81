/*
 * Scene model for a line-strip measurement in a 2D scene. It draws the measurement's points as a
 * polyline and swaps between a selection interactor and a control-point creator while the user
 * draws. StartInteraction replaces the selector with the creator. The measurement's
 * creation-finished event then marks the strip complete, raises InteractionFinished or
 * InteractionCancelled, and swaps the selector back in. The constructor subscribes to the
 * measurement and to scene selection changes, and Dispose removes both handlers.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Measurement;
using System.Linq;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.CppCliLib;
using System;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    public partial class SceneModelLineStrip : SceneModelLineBase<Scene2D>, IControlPointCreator, ISceneModelPointBasedMeasurement, ISelectableSceneModel, IHitTestPoint2D, ISelectable
    {
        private readonly PointBasedMeasurement _measurement;
        private InteractorControlPointCreator _controlPointCreator;
        private InteractorSelection _selector;

        public SceneModelLineStrip(SceneModelConfig<Scene2D> config, PointBasedMeasurement measurement, Pen linePen)
            : base(config, linePen)
        {
            _measurement = measurement;
            _measurement.CreationFinishedEvent += MeasurementCreationFinishedEvent;
            IsComplete = false;
            IsSelected = false;
            IsVisible = true;
            EnableInteracting = true;
            Scene.Selection.SelectionChanged += SelectionControllerSelectionChanged;
        }

        /// <summary>
        /// Runs on every scene selection change, so IsSelected also turns false when another object
        /// is selected.
        /// </summary>
        protected void SelectionControllerSelectionChanged(SelectionController controller)
        {
            IsSelected = controller.IsObjectSelected(Measurement);

            // A strip the user picked in the scene asks its owner to select it.
            if (IsSelected)
            {
                SelectionRequest?.Invoke();
            }
        }

        public event Action SelectionRequest;

        #region IControlPointCreator Members

        public object TargetDomainObject
        {
            get { return Measurement; }
        }

        public bool IsComplete
        {
            get;
            private set;
        }

        public bool CanBeFinished
        {
            get
            {
                return true;
            }
        }

        public PointBasedMeasurement Measurement
        {
            get
            {
                return _measurement;
            }
        }

        public bool HitTest(Point point, double tolerance)
        {
            // Tests the point against each consecutive segment of the measurement's points, in
            // canvas pixels.
            return HitTestWithPoint(point, _measurement.Points.ToList(), tolerance);
        }
        public void Add(Point3D point)
        {
            Measurement.Add(point);
        }
        public void RemoveLastControlPoint()
        {
        }
        public bool CanSetLastPointPosition(Point3D point)
        {
            return true;
        }
        public void SetLastPointPosition(Point3D point)
        {
        }
        public void Finish()
        {
            // Only raises the measurement's event; the state change happens in
            // MeasurementCreationFinishedEvent.
            Measurement.RaiseCreationFinishedEvent();
        }
        public void StartInteraction()
        {
            // A completed strip never gets a creator again; the creator takes priority 10000 and
            // replaces the selector.
            if (!IsComplete)
            {
                _controlPointCreator = new InteractorControlPointCreator(new PriorityInfo(10000d), Scene, this);

                RemoveInteractor(_selector);
                AddInteractor(_controlPointCreator);
            }
        }

        protected override void OnActivate()
        {
            AddRenderer(new RendererPolyLine<Scene2D>(Priorities.Renderers[GetType()], GetPoints, this));
            // The renderer is added either way; with interaction disabled, _selector stays null.
            if (!EnableInteracting)
                return;
            _selector = new InteractorSelection(new PriorityInfo(10000d), Scene);
            AddInteractor(_selector);
           
        }

        /// <summary>
        /// Ends the creation: the strip is complete, the creator goes and the selector comes back.
        /// </summary>
        /// <summary>
        /// Raised when the drawing of the line strip ended, with or without enough control points.
        /// </summary>
        public event EventHandler InteractionFinished;
        /// <summary>
        /// Raised in place of InteractionFinished when the measurement reports that it cannot be
        /// finished.
        /// </summary>
        public event EventHandler InteractionCancelled;

        private void MeasurementCreationFinishedEvent(object sender, EventArgs e)
        {
            IsComplete = true;
            (_measurement.CanBeFinished ? InteractionFinished : InteractionCancelled)?.Invoke(this, EventArgs.Empty);
            // With no creator, for example when finishing happened without StartInteraction,
            // nothing is swapped.
            if (_controlPointCreator == null)
                return;
            RemoveInteractor(_controlPointCreator);
            _controlPointCreator = null;
            // The selector is restored only if OnActivate created one.
            if (_selector != null)
                AddInteractor(_selector);
        }

        private Point3D[] GetPoints()
        {
            // Null hides the polyline when the model is hidden, any point lies off the current
            // plane, or there are fewer than two points.
            if (!IsVisible || !IsLineVisible() || !(_measurement.Count() > 1))
                return null;

            return _measurement.Select(p => Scene.PatientToProjection(p.Position)).ToArray();
        }

        private bool IsLineVisible()
        {
            // Every point must lie within a distance of 3 of the projection plane on either side.
            // For example, distances 2.5 and -1 pass, but a single point at 3.1 hides the whole
            // strip.
            return _measurement.All(
                point =>
                Math.Abs(DistanceComputation.PointPlane3D(point.Position, Scene.ProjectionPlane.P,
                                                                            Scene.ProjectionPlane.DirN)) <= 3);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Event handlers are removed only on explicit disposal, not when called with disposing
            // false.
            if (!disposing)
                return;
            //release managed resources here
            _measurement.CreationFinishedEvent -= MeasurementCreationFinishedEvent;
            Scene.Selection.SelectionChanged -= SelectionControllerSelectionChanged;
        }

        #region ISceneModelPointBaseMeasurement2D

        Scene ISceneModelPointBasedMeasurement.Scene
        {
            get { return Scene; }
        }

        void ISceneModelPointBasedMeasurement.Activate()
        {
            Activate();
        }

        void ISceneModelPointBasedMeasurement.Deactivate()
        {
            Deactivate();
        }

        #endregion
    }
}
