/*
 * Scene model for a 2D slice that draws short dashed handle lines at the framebuffer edges, lined
 * up with the projected focus point, and lets the user drag the point or rotate the slice.
 * Activation registers three kinds of part: a focus-point interactor whose grab zone comes from
 * FocusPointInteractionZone, one rotator per enabled axis, and a line renderer that reads
 * GetLines. The axis flags and handle lengths are fixed by the config at construction. Visibility
 * can change at any time and is checked on every call. Drags go to the scene through
 * Scene.ChangePosition and Scene.RoiPositionDeltaFunction rather than setting Position here.
 */
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Utilities;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelFocusPointInteraction : SceneModelLines<Scene2DSlice, Line2D>, IMovable, IHitTestPoint2D
    {
        /// <summary>
        /// Set once from the config; they choose which handle pairs GetLines returns and which
        /// rotators OnActivate adds.
        /// </summary>
        private readonly bool _isHorizontalAxisInteractionEnabled;
        private readonly bool _isVerticalAxisInteractionEnabled;
        /// <summary>
        /// Half the side of the square grab zone around the focus point, in canvas coordinates.
        /// </summary>
        private readonly double _focusPointLineCenterOffset;
        /// <summary>
        /// Length of each handle line, measured inward from the framebuffer edge; the rotators get
        /// it too.
        /// </summary>
        private readonly double _focusPointInteractionLineMaxLength;

        public SceneModelFocusPointInteraction(SceneModelFocusPointConfig config)
            : base(config)
        {
            FocusPointColor = Colors.Red;
            FocusPointHighlightedColor = Colors.Cyan;
            LineRenderMode = LineRenderMode.PerspectiveCorrectedQuadLine;
            LinePen = new Pen(new ArgbColor(255, 250, 128, 0), System.Windows.Media.DashStyles.Dash, 2);

            _isHorizontalAxisInteractionEnabled = config.IsHorizontalAxisInteractionEnabled;
            _isVerticalAxisInteractionEnabled = config.IsVerticalAxisInteractionEnabled;
            _focusPointLineCenterOffset = config.FocusPointLineCenterOffset;
            _focusPointInteractionLineMaxLength = config.FocusPointInteractionLineMaxLength;
        }

        public SceneModelFocusPointVisibility Visibility
        {
            get;
            set;
        }

        public Color FocusPointHighlightedColor
        {
            get;
            private set;
        }

        public Color FocusPointColor
        {
            get;
            private set;
        }

        #region implementing IMovable
        public Point3D ReferencePoint
        {
            get
            {
                return Position;
            }
        }

        public Line2D[] GetHorizontalLines()
        {
            // Visibility Hidden and None both hide the handles, so every caller gets an empty array
            // and adds nothing.
            if (Visibility == SceneModelFocusPointVisibility.Hidden || Visibility == SceneModelFocusPointVisibility.None)
                return new Line2D[0];

            // Example: framebuffer width 800, max length 50 and focus projected to y 300 give
            // (0,300)-(50,300) and (800,300)-(750,300); the second segment starts at the right
            // edge and points inward.
            var focusPosition = Scene.ProjectionToFramebuffer(Position);
            return new[]
            {
                new Line2D {Start = new Point(0, focusPosition.Y), End = new Point(_focusPointInteractionLineMaxLength, focusPosition.Y)},
                new Line2D {Start = new Point(Scene.RenderDevice.FramebufferDimension.X, focusPosition.Y), End = new Point(Scene.RenderDevice.FramebufferDimension.X-_focusPointInteractionLineMaxLength, focusPosition.Y)},
            };
        }

        public Line2D[] GetVerticalLines()
        {
            if (Visibility == SceneModelFocusPointVisibility.Hidden || Visibility == SceneModelFocusPointVisibility.None)
                return new Line2D[0];

            // Same pattern as the horizontal pair, at the focus X and running in from the top and
            // bottom edges.
            var focusPosition = Scene.ProjectionToFramebuffer(Position);
            return new[]
            {
                new Line2D {Start = new Point(focusPosition.X, 0), End = new Point(focusPosition.X, _focusPointInteractionLineMaxLength)},
                new Line2D {Start = new Point(focusPosition.X, Scene.RenderDevice.FramebufferDimension.Y), End = new Point(focusPosition.X, Scene.RenderDevice.FramebufferDimension.Y-_focusPointInteractionLineMaxLength)},
            };
        }

        public Point3D Position
        {
            get;
            set;
        }

        public bool HitTest(Point point, double tolerance)
        {
            // A hit needs the canvas distance to the projected focus point to be strictly below
            // tolerance; a distance equal to tolerance misses.
            var focusDisplayPosition = Scene.ProjectionToCanvas(Position);
            return (point - focusDisplayPosition).Length < tolerance;
        }

        public bool CanMoveTo(Point3D targetPoint)
        {
            return true;
        }

        public virtual void MoveTo(Point3D targetPoint)
        {
            // Forwards the target to the scene; this method does not assign Position itself.
            Scene.ChangePosition(targetPoint);
        }
        #endregion

        public override Line2D[] GetLines()
        {
            // Checked here as well because GetHorizontalLines and GetVerticalLines return empty
            // arrays in these states, and indexing [0] and [1] below would then fail.
            if (Visibility == SceneModelFocusPointVisibility.Hidden || Visibility == SceneModelFocusPointVisibility.None)
                return new Line2D[0];

            // The result holds 0, 2 or 4 lines: the horizontal pair first, then the vertical pair,
            // each only if its axis is enabled.
            var lines = new List<Line2D>();
            if (_isHorizontalAxisInteractionEnabled)
            {
                var horizontalLines = GetHorizontalLines();
                lines.Add(horizontalLines[0]);
                lines.Add(horizontalLines[1]);
            }
            if (_isVerticalAxisInteractionEnabled)
            {
                var verticalLines = GetVerticalLines();
                lines.Add(verticalLines[0]);
                lines.Add(verticalLines[1]);
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Square grab zone centred on the focus point, with half side equal to the line center
        /// offset. Visibility Hidden and Small give Rect.Empty, so no drag can start there.
        /// </summary>
        private Rect FocusPointInteractionZone()
        {
            if (Visibility == SceneModelFocusPointVisibility.Hidden || Visibility == SceneModelFocusPointVisibility.Small)
                return Rect.Empty;
            var p = Scene.ProjectionToCanvas(Position);
            // Example: offset 10 and focus at canvas (100, 200) give Rect(90, 190, 20, 20).
            return new Rect(p.X - _focusPointLineCenterOffset, p.Y - _focusPointLineCenterOffset, 2 * _focusPointLineCenterOffset, 2 * _focusPointLineCenterOffset);
        }

        public void Move(double deltaX, double deltaY)
        {
            // The deltas go out as a vector with Z set to 0, tagged with the Moving interaction
            // state.
            Scene.RoiPositionDeltaFunction(new Vector3D(deltaX, deltaY, 0), InteractionStateEnum.Moving);
        }

        protected override void OnActivate()
        {
            // The zone is passed as a method, not a Rect, so each call sees the current Visibility
            // and Position.
            AddInteractor(new InteractorFocusPoint(Priorities.Interactors[GetType()], this, FocusPointInteractionZone));
            // The rotators use the same interactor priority as the focus-point interactor and get
            // the handle length.
            if (_isHorizontalAxisInteractionEnabled)
                AddInteractor(new InteractorSliceRotator(Priorities.Interactors[GetType()], this, RotationAxis.Horisontal, _focusPointInteractionLineMaxLength));
            if (_isVerticalAxisInteractionEnabled)
                AddInteractor(new InteractorSliceRotator(Priorities.Interactors[GetType()], this, RotationAxis.Vertical, _focusPointInteractionLineMaxLength));
            
            AddRenderer(new RendererLinesGeneric<Line2D>(Priorities.Renderers[GetType()], this));
        }
    }
}
