/*
 * Builds the crosshair lines for a focus point on a 2D slice scene. There are four Line2D
 * segments: two horizontal and two vertical, each running from a framebuffer edge toward the point
 * and stopping short of it. The config supplies the gap around the point, the inset used when axis
 * interaction is enabled, and the two interaction flags. Visibility decides whether lines are
 * produced at all and whether they are full length or short stubs near the edges. GetLines refills
 * one cached array and returns it; the horizontal and vertical helpers compute fresh segments from
 * the current Position and framebuffer size on every call.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Domain.Measurement;
    using Evvovik.Quatato.Utilities;

    public class SceneModelFocusPoint : SceneModelLines<Scene2DSlice, Line2D>
    {
        private readonly bool _isHorizontalAxisInteractionEnabled;
        private readonly bool _isVerticalAxisInteractionEnabled;
        private readonly double _focusPointInteractionLineMaxLength;
        private readonly double _focusPointLineCenterOffset;
        /// <summary>
        /// The cache is replaced by an empty array while the lines are hidden, and reallocated with
        /// four slots when they are shown again.
        /// </summary>
        private Line2D[] _focusPointLines = new Line2D[4];

        public SceneModelFocusPoint(SceneModelFocusPointConfig config)
            : base(config)
        {
            _isHorizontalAxisInteractionEnabled = config.IsHorizontalAxisInteractionEnabled;
            _isVerticalAxisInteractionEnabled = config.IsVerticalAxisInteractionEnabled;
            _focusPointInteractionLineMaxLength = config.FocusPointInteractionLineMaxLength;
            _focusPointLineCenterOffset = config.FocusPointLineCenterOffset;
            FocusPointColor = Color.FromArgb(0xff, 0xfa, 0x80, 0x00);
            FocusPointHighlightedColor = Colors.Cyan;
            // In LineList mode each start/end pair is drawn as its own segment, which matches the
            // pairs GetLines returns.
            LineRenderMode = LineRenderMode.LineList;

            Position = new Point3D(0, 0, 0);
        }

        public Color FocusPointColor { get; set; }

        public Color FocusPointHighlightedColor { get; set; }

        /// <summary>
        /// ReferencePoint returns Position, so setting Position moves both.
        /// </summary>
        public Point3D ReferencePoint { get { return Position; } }

        public SceneModelFocusPointVisibility Visibility { get; set; }

        public bool IsHighlighted { get; set; }


        /// <summary>
        /// determines if we actually draw lines
        /// </summary>
        private bool HideLines()
        {
            // Hidden and None both suppress the lines. Any other value, such as Small, draws them.
            return Visibility == SceneModelFocusPointVisibility.Hidden || Visibility == SceneModelFocusPointVisibility.None;
        }
        
        /// <summary>
        /// returns lines for rendering
        /// </summary>
        public override Line2D[] GetLines()
        {
            if (HideLines())
            {
                _focusPointLines = new Line2D[0];
                return _focusPointLines;
            }

                // After a hidden state the cache is empty, so Any() is false and four slots are
                // created again.
                if (!_focusPointLines.Any())
                    _focusPointLines = new Line2D[4];

                // Slots 0 and 1 hold the left and right horizontal segments, and slots 2 and 3
                // hold the top and bottom vertical ones. The same array instance is returned on
                // every call, so a caller holding it sees it overwritten by the next call.
                Line2D[] horizontalLines = GetHorizontalLines();
                _focusPointLines[0] = horizontalLines[0];
                _focusPointLines[1] = horizontalLines[1];

                Line2D[] verticalLines = GetVerticalLines();
                _focusPointLines[2] = verticalLines[0];
                _focusPointLines[3] = verticalLines[1];

                return _focusPointLines;
        }

        /// <summary>
        /// position of fp in patient coordinates
        /// </summary>
        public Point3D Position { get; set; }

        public Line2D[] GetHorizontalLines()
        {
            if (HideLines())
            {
                return new Line2D[0];
            }

            // Position goes through ProjectionToFramebuffer, so both segments lie on the focus
            // point's framebuffer Y.
            Point focusPointInFramebufferSpace = Scene.ProjectionToFramebuffer(Position);

            Vector dh = new Vector(_focusPointLineCenterOffset, 0);

            return new[]
                {
                    new Line2D
	                {
                        // Example with width 800, point X 300, offset 10, inset 40 and interaction
                        // on: full mode gives 40→290 and 760→310. Small mode gives 40→10 and
                        // 760→790, which are stubs at the edges.
                        Start = new Point(_isHorizontalAxisInteractionEnabled ? _focusPointInteractionLineMaxLength : 0, focusPointInFramebufferSpace.Y),
                        End = Visibility == SceneModelFocusPointVisibility.Small ? new Point(_focusPointLineCenterOffset, focusPointInFramebufferSpace.Y) : focusPointInFramebufferSpace - dh
	                },
                    new Line2D
	                {
                        Start = new Point(_isHorizontalAxisInteractionEnabled ? (Scene.RenderDevice.FramebufferDimension.X) - _focusPointInteractionLineMaxLength : Scene.RenderDevice.FramebufferDimension.X, focusPointInFramebufferSpace.Y),
                        End = Visibility == SceneModelFocusPointVisibility.Small ? new Point(Scene.RenderDevice.FramebufferDimension.X - _focusPointLineCenterOffset, focusPointInFramebufferSpace.Y) : focusPointInFramebufferSpace + dh
	                }
                };
        }

        public Line2D[] GetVerticalLines()
        {
            if (HideLines())
            {
                return new Line2D[0];
            }

            Point focusPointInFramebufferSpace = Scene.ProjectionToFramebuffer(Position);

            Vector dv = new Vector(0, _focusPointLineCenterOffset);

            return new[]
                {
                    new Line2D
	                {
                        // This mirrors the horizontal case on the Y axis, using
                        // FramebufferDimension.Y for the far edge.
                        Start = new Point(focusPointInFramebufferSpace.X, _isVerticalAxisInteractionEnabled ? _focusPointInteractionLineMaxLength : 0),
                        End = Visibility == SceneModelFocusPointVisibility.Small ? new Point(focusPointInFramebufferSpace.X, _focusPointLineCenterOffset) : focusPointInFramebufferSpace - dv
	                },
                    new Line2D
	                {
                        Start = new Point(focusPointInFramebufferSpace.X, _isVerticalAxisInteractionEnabled ? Scene.RenderDevice.FramebufferDimension.Y - _focusPointInteractionLineMaxLength : Scene.RenderDevice.FramebufferDimension.Y),
                        End = Visibility == SceneModelFocusPointVisibility.Small ? new Point(focusPointInFramebufferSpace.X, Scene.RenderDevice.FramebufferDimension.Y - _focusPointLineCenterOffset) : focusPointInFramebufferSpace + dv
	                }
                };
        }
    }

    /// <summary>
    /// The config carries the values SceneModelFocusPoint copies in its constructor. They are set
    /// once here, and their setters are private.
    /// </summary>
    public class SceneModelFocusPointConfig : SceneModelConfig<Scene2DSlice>
    {
        public SceneModelFocusPointConfig(Scene2DSlice scene, bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled, double focusPointLineCenterOffset, double focusPointInteractionLineMaxLength)
            : base(scene)
        {
            FocusPointLineCenterOffset = focusPointLineCenterOffset;
            FocusPointInteractionLineMaxLength = focusPointInteractionLineMaxLength;

            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
        }

        public bool IsHorizontalAxisInteractionEnabled { get; private set; }
        public bool IsVerticalAxisInteractionEnabled { get; private set; }
        public double FocusPointLineCenterOffset { get; private set; }
        public double FocusPointInteractionLineMaxLength { get; private set; }
    }
}
