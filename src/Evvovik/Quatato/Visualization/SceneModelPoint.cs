using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModel represents a point in an IImage3DCollection.
    /// </summary>
    /// <seealso cref="Evvovik.Quatato.Visualization.SceneModel{VelnoLin.Visualization.Core43OpenGL.Scene}" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IMovable" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IHitTestPoint2D" />
    public class SceneModelPoint : SceneModel<Scene>, IMovable, IHitTestPoint2D
    {
        /// <summary>
        /// The control point
        /// </summary>
        private readonly IPosition3D _controlPoint;

        /// <summary>
        /// The can move to
        /// </summary>
        private readonly Func<Point3D, bool> _canMoveTo;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelPoint"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="controlPoint">The control point.</param>
        /// <param name="canMoveTo">The can move to.</param>
        public SceneModelPoint(SceneModelConfig<Scene> config, IPosition3D controlPoint, Func<Point3D, bool> canMoveTo)
            : base(config)
        {
            if (controlPoint == null)
            {
                throw new ArgumentNullException(nameof(controlPoint));
            }

            _controlPoint = controlPoint;
            // The move check is supplied by the owner, so this model does not decide on its own
            // which targets are allowed.
            _canMoveTo = canMoveTo;
            ControlRenderMode = ControlPointRenderModeEnum.Circle;
            Pen = new Pen(Colors.Yellow, 5.0);
            IsVisible = true;
        }

        /// <summary>
        /// Gets or sets the control render mode.
        /// </summary>
        /// <value>
        /// The control render mode.
        /// </value>
        public ControlPointRenderModeEnum ControlRenderMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible { get; set; }

        /// <summary>
        /// The pen used in renderer
        /// </summary>
        public Pen Pen { get; set; }

        /// <summary>
        /// Gets the reference point.
        /// </summary>
        /// <value>
        /// The reference point.
        /// </value>
        public Point3D ReferencePoint => _controlPoint.Position;

        /// <summary>
        /// Hit tests the specified 2D windows point.
        /// </summary>
        /// <param name="point">2D windows point.</param>
        /// <param name="tolerance">The tolerance in pixels.</param>
        /// <returns></returns>
        public bool HitTest(Point point, double tolerance)
        {
            if (!IsVisible)
            {
                return false;
            }
            var canvasPos = Scene.PatientToCanvas(_controlPoint.Position);
            if (ControlRenderMode == ControlPointRenderModeEnum.Square)
            {
                // In Square mode the hit area is a square centred on the point, half the
                // pen width plus the tolerance on each side; example: pen 6, tolerance 2 gives a
                // 10x10 square.
                canvasPos.Offset(-1.0 * (Pen.Thickness/2.0 + tolerance), -1.0 * (Pen.Thickness/2.0 + tolerance));
                var rect = new Rect(canvasPos, new Size(Pen.Thickness + 2.0 * tolerance, Pen.Thickness + 2.0*tolerance));
                return rect.Contains(point);
            }
            else if (ControlRenderMode == ControlPointRenderModeEnum.Circle)
            {
                // In Circle mode the hit area is a circle of radius pen thickness plus
                // tolerance.
                return (point - canvasPos).Length < Pen.Thickness + tolerance;
            }
            return false;
        }

        /// <summary>
        /// Determines whether this instance can move to the specified target point.
        /// </summary>
        /// <param name="targetPoint">The target point.</param>
        /// <returns>
        ///   <c>true</c> if this instance can move to the specified target point; otherwise, <c>false</c>.
        /// </returns>
        public bool CanMoveTo(Point3D targetPoint)
        {
            return _canMoveTo(targetPoint);
        }

        /// <summary>
        /// Moves to the specified target point.
        /// </summary>
        /// <param name="targetPoint">The target point.</param>
        public void MoveTo(Point3D targetPoint)
        {
            // A refused target leaves the point where it is; an accepted one is applied through a
            // PositionChangeAction.
            if (!CanMoveTo(targetPoint))
            {
                return;
            }

            new PositionChangeAction(_controlPoint, targetPoint).Do();
        }

        /// <summary>
        /// Called when activate.
        /// </summary>
        protected override void OnActivate()
        {
            RendererBase renderer;

            switch (ControlRenderMode)
            {
                case ControlPointRenderModeEnum.Square:
                    renderer = new RendererQuadrangle(RendererPriority, Scene, _controlPoint, () => Pen);
                    break;
                default:
                    renderer = new RendererCircle(RendererPriority, Scene, _controlPoint, () => Pen);
                    break;
            }

            AddRenderer(renderer);

            if (EnableInteracting)
            {
                // The interactor gets the single point in canvas coordinates, recomputed on every
                // call.
                var interactorMovable = new InteractorMovable(InteractorPriority, Scene, this, () => Scene.PatientToCanvas(ReferencePoint).AsEnumerable());
                AddInteractor(interactorMovable);
            }
        }
    }
}
