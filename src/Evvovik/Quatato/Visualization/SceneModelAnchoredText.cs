using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModel add functionality to either translate or rotate Text3Ds. 
    /// </summary>
    /// <seealso cref="Evvovik.Quatato.Visualization.SceneModel{VelnoLin.Visualization.Core43OpenGL.Scene}" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IMovable" />
    /// <seealso cref="Evvovik.Quatato.Visualization.IHitTestPoint2D" />
    /// <seealso cref="Evvovik.Quatato.Domain.IPosition3D" />
    public class SceneModelAnchoredText : SceneModel<Scene>, IMovable, IHitTestPoint2D, IPosition3D
    {
        /// <summary>
        /// The anchor
        /// </summary>
        private readonly IPosition3D _anchor;

        /// <summary>
        /// The relative position
        /// </summary>
        private Vector3D _relativePos;

        /// <summary>
        /// The text
        /// </summary>
        private Text3D _text = new Text3D();

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelAnchoredText"/> class.
        /// Creates a text label whos position is relative to anchor.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="anchor">The anchor.</param>
        public SceneModelAnchoredText(SceneModelConfig<Scene> config, IPosition3D anchor)
            : base(config)
        {
            // The anchor is kept by reference, so Position follows it whenever the anchor moves;
            // only the offset from it is stored here.
            _anchor = anchor;
            Alignment = CornerPosition.Center;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public Text3D Text => _text;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets the reference point.
        /// </summary>
        /// <value>
        /// The reference point.
        /// </value>
        public Point3D ReferencePoint => Position;

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public Point3D Position
        {
            get
            {
                // Until Position is first set the offset is zero, so the label sits exactly on the
                // anchor.
                return _anchor.Position + _relativePos;
            }

            set
            {
                // Storing the offset rather than the absolute point keeps the label at the same
                // distance from the anchor when the anchor is dragged.
                _relativePos = value - _anchor.Position;
                // When the anchor is a 2D slice measurement, its own Text is kept at the same
                // absolute position so both agree on where the label is.
                var anchorLine = _anchor as SceneModelPointBasedMeasurement2DSlice;
                if (anchorLine != null)
                {
                    anchorLine.Text.Position = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the rotation angle.
        /// </summary>
        /// <value>
        /// The rotation angle.
        /// </value>
        public double RotationAngle { get; set; }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        /// <value>
        /// The alignment.
        /// </value>
        public CornerPosition Alignment { get; set; }

        /// <summary>
        /// Gets or sets the alignment margin.
        /// </summary>
        /// <value>
        /// The alignment margin.
        /// </value>
        public Thickness AlignmentMargin { get; set; }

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

            // An empty label has nothing to hit, even when visible.
            if (string.IsNullOrEmpty(_text.Text))
            {
                return false;
            }

            var textRectInFbCoords = GetTextRectInFBCoords();
            // A zero-width or zero-height rectangle cannot contain any point, so the transform
            // below is skipped.
            if (textRectInFbCoords.Width.AlmostEqual(0) || textRectInFbCoords.Height.AlmostEqual(0))
            {
                return false;
            }

            var textAlignmentShift = GetTextAlignmentShiftinFBCoords(Alignment);

            //Update the rectangle by the alignment and rotation
            var m = new Matrix();
            // The shift is applied before the rotation, so it is rotated together with the
            // rectangle, matching how the renderer rotates the alignment offset.
            m.Translate(textAlignmentShift.X, textAlignmentShift.Y); // align
            m.Rotate(RotationAngle);
            var fct = new Vector(textRectInFbCoords.Left, textRectInFbCoords.Top); //center of rotation
            // Rect.Transform works about the origin, so the rectangle is moved to put its top-left
            // corner at the origin, transformed, and moved back; the rotation pivots on that
            // corner.
            textRectInFbCoords.Offset(-fct);
            textRectInFbCoords.Transform(m);
            textRectInFbCoords.Offset(fct);

            // The click arrives in canvas pixels and is converted so it is compared in the same
            // framebuffer space as the rectangle.
            return textRectInFbCoords.Contains(Scene.CanvasPixelToFramebuffer(point));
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
            // Only X and Y are checked; Z is replaced by the box's own Z so the depth of the
            // target never rejects a move.
            return Scene.SceneExtent.Box.Contains(new Point3D(targetPoint.X, targetPoint.Y, Scene.SceneExtent.Box.Z));
        }

        /// <summary>
        /// Moves to the specified target point.
        /// </summary>
        /// <param name="targetPoint">The target point.</param>
        public void MoveTo(Point3D targetPoint)
        {
            Position = targetPoint;
        }

        /// <summary>
        /// Called when activate.
        /// </summary>
        protected override void OnActivate()
        {
            var renderer = new RendererText(RendererPriority, Scene, () =>
            {
                if (!IsVisible)
                {
                    return null;
                }

                // The alignment shift is computed in framebuffer pixels and turned into a
                // patient-space vector by subtracting the image of the origin, so only the
                // direction and length carry over.
                var aligmentOffsetScreenCoord = GetTextAlignmentShiftinFBCoords(Alignment);
                var aligmentOffsetPat =  Scene.FramebufferToPatient(new Point(aligmentOffsetScreenCoord.X, aligmentOffsetScreenCoord.Y)) -
                                          Scene.FramebufferToPatient(new Point(0, 0));
                var relPos = Position;
                // The angle is negated around the Z axis so the patient-space offset turns the
                // same way as the framebuffer rectangle in HitTest.
                var rot = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), -RotationAngle));
                aligmentOffsetPat = rot.Transform(aligmentOffsetPat);
                _text.Position = relPos + aligmentOffsetPat;
                return Text;
            }, this);
            AddRenderer(renderer);

            if (!EnableInteracting)
            {
                return;
            }

            // No point provider is passed, so the movable interactor relies on this object's own
            // hit test.
            var interactorMovable = new InteractorMovable(InteractorPriority, Scene, this, null);
            AddInteractor(interactorMovable);
        }

        /// <summary>
        /// Gets the text alignment shiftin fb coords.
        /// </summary>
        /// <param name="anchor">The anchor.</param>
        /// <returns></returns>
        private Vector GetTextAlignmentShiftinFBCoords(CornerPosition anchor)
        {
            // Example: text 40x12 px with margin 3 on each side gives right = -43, top = -15, left
            // = 3, bottom = 3; BottomCenter then yields (-20, -15).
            var textSize = GetTextSizeInPixel();
            var right = -textSize.Width - AlignmentMargin.Right;
            var left = AlignmentMargin.Left;
            // Top uses the bottom margin and bottom uses the top margin, because the shift moves
            // the text away from the anchor on the opposite side.
            var top = -textSize.Height - AlignmentMargin.Bottom;
            var bottom = AlignmentMargin.Top;
            switch (anchor)
            {
                case CornerPosition.BottomRight:
                    return new Vector(right, top);
                case CornerPosition.BottomCenter:
                    return new Vector(-textSize.Width / 2.0, top);
                case CornerPosition.BottomLeft:
                    return new Vector(left, top);
                case CornerPosition.CenterRight:
                    return new Vector(right, -textSize.Height / 2.0);
                case CornerPosition.Center:
                    return new Vector(-textSize.Width / 2.0, -textSize.Height / 2.0);
                case CornerPosition.CenterLeft:
                    return new Vector(left, -textSize.Height / 2.0);
                case CornerPosition.TopRight:
                    return new Vector(right, bottom);
                case CornerPosition.TopCenter:
                    return new Vector(-textSize.Width / 2.0, bottom);
                case CornerPosition.TopLeft:
                // Any unlisted CornerPosition falls back to TopLeft behaviour.
                default:
                    return new Vector(left, bottom);
            }
        }

        /// <summary>
        /// Gets the text rect in pixel.
        /// </summary>
        /// <returns></returns>
        private Rect GetTextRectInFBCoords()
        {
            if (_text == null)
            {
                return new Rect(0, 0, 0, 0);
            }
            var p = Scene.PatientToFramebuffer(Position);
            var size = GetTextSizeInPixel();
            return new Rect(p.X, p.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Gets the size of the text in pixel.
        /// </summary>
        /// <returns></returns>
        private Size GetTextSizeInPixel()
        {
            if (_text == null)
            {
                return new Size(0, 0);
            }
            return new Size(
                (_text.FormattedText.Width - _text.FormattedText.OverhangLeading - _text.FormattedText.OverhangTrailing) * Scene.VisualElementScaling,
                _text.FormattedText.Height * Scene.VisualElementScaling);
        }
    }
}
