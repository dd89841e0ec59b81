/*
 * Drags an IMovable so its reference point stays at the same spot relative to the cursor where it
 * was grabbed. On press, the offset from the cursor to the reference point's canvas position is
 * recorded, along with that point's depth. On each move, cursor plus offset is converted back to
 * patient coordinates at that depth and passed to MoveTo. When a bounds function is given, the
 * move is first clamped so the box around the returned points stays inside the canvas bounds of
 * the projected ROI. The base class's state machine calls StartToMove, MoveToMove, MoveToHover and
 * Abort.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Media3D;
    using Cursors;

    public class InteractorMovable : InteractorMovableBase
    {
        #region Fields

        private readonly Func<IEnumerable<Point>> _boundsFunc;

        /// <summary>
        /// Depth of the reference point, taken at drag start. Every canvas-to-patient conversion
        /// during the drag reuses it, so the motion stays in the plane at that depth.
        /// </summary>
        protected double _depth;

        /// <summary>
        /// Canvas vector from the press position to the reference point. It is added to every later
        /// mouse position.
        /// </summary>
        private Vector _startDiff;
        private Point _startPosition;

        #endregion

        #region Constructors

        public InteractorMovable(PriorityInfo priority, Scene scene, IMovable movable, Func<IEnumerable<Point>> boundsFunc = null) :
            this(priority, scene)
        {
            _boundsFunc = boundsFunc;
            Movable = movable;
        }

        public InteractorMovable(PriorityInfo priority, Scene scene) : 
            base(priority, scene, MouseButtonType.Left, CustomCursors.Arrow, CustomCursors.HandOpen, CustomCursors.HandClose, CustomCursors.HandClose)
        {}

        public InteractorMovable(PriorityInfo priority, Scene scene, MouseButtonType buttonType, Cursor idleCursor, Cursor hoverCursor, Cursor startCursor, Cursor moveCursor) :
            base(priority, scene, buttonType, idleCursor, hoverCursor, startCursor, moveCursor)
        {}
        #endregion

        #region Properties

        protected InteractionState Idle { get; set; }

        #endregion

        #region Overrides of MovableInteractor

        protected override void Abort(KeyEvent e)
        {
            // Only refreshes the affected scenes; the movable keeps the position it was last moved
            // to.
            this.UpdateAffectedScenes();
        }

        protected override bool CanMoveTo(Point p)
        {
            // Tests where the reference point would land, not the raw cursor, using the same
            // offset and depth as Move.
            var co = MyScene.CanvasToPatient(p + _startDiff, _depth);
            return Movable.CanMoveTo(co);
        }

        protected override void MoveToHover(MouseEvent me)
        {
            // Releases the capture taken in StartToMove.
            ReleaseMouseCapture();
            this.UpdateAffectedScenes();
        }

        protected override void MoveToMove(MouseEvent me)
        {
            Move(me);

            // Update Scenes
            UpdateScenesInTwoPhases();
        }

        protected override void StartToMove(MouseEvent me)
        {
            CaptureMouse();

            // Only the depth output is kept; SetStartPosition recomputes the canvas point itself.
            MyScene.PatientToCanvas(Movable.ReferencePoint, out _depth);
            _lastPos = new Point(me.X, me.Y);

            // Because the offset is set first, the Move below gives cursor plus offset equal to
            // the reference point's current canvas position, so the point stays where it is.
            // Delta-based overrides see a zero delta, since _lastPos was just set to this event.
            SetStartPosition(new Point(me.X, me.Y));

            Move(me);

            // Update Scenes
            UpdateScenesInTwoPhases();
        }

        protected override bool IsMouseOverMovable(MouseEvent me)
        {
            return Movable.HitTest(new Point(me.X, me.Y), MyScene.ToleranceMargin);
        }

        #endregion

        #region Functions

        protected virtual void Move(MouseEvent me)
        {
            Point3D patientPoint;
            var guiNewPos = new Point(me.X, me.Y) + _startDiff;

            if (_boundsFunc == null)
            {
                patientPoint = MyScene.CanvasToPatient(guiNewPos, _depth);
            }
            else
            {
                Rect bounds;
                Rect canvasBounds;

                // Only canvasBounds is used. It is the rectangle the object box is kept inside.
                m_Scene.CalculateProjectedRoiBoundingBox(out bounds, out canvasBounds);

                var currentCanvasPos = m_Scene.PatientToCanvas(Movable.ReferencePoint);
                // Canvas distance the reference point would travel on this event.
                var proposedOffset = guiNewPos - currentCanvasPos;

                // The bounds points are put into a list once, because MoveClamped scans them
                // several times.
                var movedGuiNewPos = MoveClamped(
                    currentCanvasPos, 
                    proposedOffset,
                    _boundsFunc().ToList(), 
                    canvasBounds);

                patientPoint = MyScene.CanvasToPatient(movedGuiNewPos, _depth);
            }

            Movable.MoveTo(patientPoint);
        }


        private Point MoveClamped(Point reference, Vector offset, List<Point> objectbounds, Rect canvasBounds)
        {
            // Axis-aligned box around all the points. objectbounds must be non-empty, because
            // Enumerable.Min and Max throw on an empty sequence.
            var rawBounds = new Rect(new Point(objectbounds.Select(p => p.X).Min(), objectbounds.Select(p => p.Y).Min()),
                                     new Point(objectbounds.Select(p => p.X).Max(), objectbounds.Select(p => p.Y).Max()));

            var clampedBounds = rawBounds.MoveWithinBounds(offset, canvasBounds);

            // The reference point moves exactly as far as the box was allowed to move. Example: a
            // box spanning x 90..100 with offset +20 and canvas bounds ending at 110 moves only
            // 10, so the reference point moves 10.
            return reference + (clampedBounds.TopLeft - rawBounds.TopLeft);
        }

        /// <summary>
        /// Example: a press at (100, 50) with the reference point drawn at (110, 60) gives
        /// _startDiff (10, 10). A later cursor at (130, 70) then targets (140, 80).
        /// </summary>
        protected virtual void SetStartPosition(Point pos)
        {
            _startPosition = pos;
            
			var cp = m_Scene.PatientToCanvas(Movable.ReferencePoint);
            _startDiff = cp - _startPosition;
        }

        #endregion
    }
}
