/*
 * Turns a left-button drag near one of the scene model's horizontal or vertical lines into a
 * change of the scene's rotation angle. Hover is detected by the distance, in framebuffer
 * coordinates, from the mouse to each line's start point. While dragging, each mouse move adds a
 * scaled mouse delta to one component of the current rotation and requests the new rotation.
 * _lastPos carries the previous mouse position from one move to the next.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows;
    using Cursors;

    internal class InteractorSliceRotator : InteractorMovableBase
    {
        #region Fields

        private readonly SceneModelFocusPointInteraction _sceneModel;
        private readonly RotationAxis _rotationAxis;
        private readonly double _interactionZoneSize;

        private int _axis;

        #endregion

        #region Constructors

        public InteractorSliceRotator(PriorityInfo priority, SceneModelFocusPointInteraction sceneModel, RotationAxis rotationAxis, double interactionZoneSize)
			: base(priority, sceneModel.Scene, MouseButtonType.Left, CustomCursors.Arrow, (rotationAxis == RotationAxis.Horisontal) ? CustomCursors.TiltHorizontal : CustomCursors.TiltVertical,
                   (rotationAxis == RotationAxis.Horisontal) ? CustomCursors.TiltHorizontal : CustomCursors.TiltVertical, (rotationAxis == RotationAxis.Horisontal) ? CustomCursors.TiltHorizontal : CustomCursors.TiltVertical)
        {
            _sceneModel = sceneModel;
            _rotationAxis = rotationAxis;
            _interactionZoneSize = interactionZoneSize;
        }

        #endregion

        #region Overrides of MovableInteractor

        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            var lines = _rotationAxis == RotationAxis.Horisontal ? _sceneModel.GetHorizontalLines() : _sceneModel.GetVerticalLines();
            for (var j = 0; j < lines.Length; j++)
            {
                var line = lines[j];
                // Only the line's start point is measured, after the mouse is converted from
                // canvas pixels to framebuffer coordinates. The first line within
                // _interactionZoneSize wins.
                var diff = MyScene.CanvasPixelToFramebuffer(new Point(me.X, me.Y)) - line.Start;
                if (diff.Length < _interactionZoneSize)
                {
                    _axis = j;
                    return true;
                }
            }

            return false;
        }
        
        #endregion

        #region Implementation of MovableInteractorBase

        protected override void StartToMove(MouseEvent me)
        {
            // The first drag event only records the position. Rotation starts with the next move.
            _lastPos = new Point(me.X, me.Y);
            CaptureMouse();
        }

        protected override bool CanMoveTo(Point p)
        {
            // Every drag move is accepted, so the move-to-move transition fires on each one.
            return true;
        }

        protected override void MoveToHover(MouseEvent me)
        {
            ReleaseMouseCapture();
        }

        protected override void MoveToMove(MouseEvent me)
        {
            const double sensitivity = 0.1;

            // Example: a 20 px move to the right with V at 5 gives newV 7.
            var newV = sensitivity*(me.X - _lastPos.X) + _sceneModel.Scene.RotationAngle.V;
            var newU = sensitivity * (me.Y - _lastPos.Y) + _sceneModel.Scene.RotationAngle.U;
            
            // Horizontal rotation changes only U, driven by vertical mouse motion. Vertical
            // rotation changes only V, driven by horizontal motion. The other component is read
            // back from the scene's current angle.
            if (_rotationAxis == RotationAxis.Horisontal)
            {
                _sceneModel.Scene.RequestRotation(new Rotation(newU, _sceneModel.Scene.RotationAngle.V));
            }
            else
            {
                _sceneModel.Scene.RequestRotation(new Rotation(_sceneModel.Scene.RotationAngle.U, newV));
            }

            // Updated after the request, so the next delta is measured from here.
            _lastPos = new Point(me.X, me.Y);
        }

        protected override void Abort(KeyEvent e)
        {}

        #endregion
    }
}
