/*
 * Click-to-place point creation in which a trailing point follows the cursor until a click fixes
 * it. A left press inside the visible area captures the mouse and changes the context, and the
 * release adds the first point. The next move appends a new trailing point and enters moveState,
 * where button-less moves reposition it. A click fixes it. On release, the interactor either goes
 * back to appending or finishes if the creator reports IsComplete. A double-click finishes when
 * CanBeFinished allows it, and a press outside the visible area aborts through Abort.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System;


namespace Evvovik.Quatato.Visualization
{
    public class InteractorControlPointCreatorAndMover : InteractorControlPointCreatorBase
    {
        /// <summary>
        /// This constructor creates no states or transitions and leaves _delayedUpdateTime at the
        /// base value.
        /// </summary>
        public InteractorControlPointCreatorAndMover(PriorityInfo priority, Scene scene, IControlPointCreator pointCreator) : base(priority, scene, pointCreator)
        {
        }

        public InteractorControlPointCreatorAndMover(PriorityInfo priority, Scene scene, IControlPointCreator pointCreator, Cursor measurementCursor) 
            : base(priority, scene, pointCreator)
        {
            _delayedUpdateTime = 350;

            var idleState = CreateState(Cursors.CustomCursors.Arrow, InteractorResponse.CursorChange, "idle");
            var waitForFirstPointState = CreateState(measurementCursor, InteractorResponse.Responsible, "waitForFirstPoint");
            var addFirstPointState = CreateState(measurementCursor, InteractorResponse.Responsible, "addFirstPoint");
            var moveState = CreateState(measurementCursor, InteractorResponse.Responsible, "movePoint");
            var awaitMouseUpState = CreateState(measurementCursor, InteractorResponse.Responsible, "awaitMouseUp");
            // The variable is moveOrFinish, while its state label is "awaitAddOrFinish".
            var moveOrFinish = CreateState(measurementCursor, InteractorResponse.Responsible, "awaitAddOrFinish");

            SetInitialState(InteractionContexts.SelectContext, idleState);
            SetInitialState(InteractionContexts.PreCreateObjectContext, waitForFirstPointState);

            // skip events
            CreateTransition<MouseEvent>(waitForFirstPointState, waitForFirstPointState,
                                         e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.None);

            // left down
            CreateTransition<MouseEvent>(waitForFirstPointState, addFirstPointState,
                                         e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left && IsInClientArea(e.ToPoint()),
                                         e =>
                                             {
                                                 MyScene.Interaction.Context.Current = InteractionContexts.CreateObjectContext;
                                                 CaptureMouse();
                                             });

            // The first point is added at the release position. A release outside the visible area
            // matches no transition, so the machine stays in addFirstPoint.
            CreateTransition<MouseEvent>(addFirstPointState, moveOrFinish,
                                         e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left && IsInClientArea(e.ToPoint()),
                                         AddNewPoint);

            // up/down
            CreateTransition<MouseEvent>(moveState, moveState,
                                         e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.None && CanSetPointPosition(e.ToPoint()), SetPointPosition);

            // A click inside the visible area fixes the trailing point; a click outside drops it
            // via Abort.
            CreateTransition<MouseEvent>(moveState, awaitMouseUpState,
                                         e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left && IsInClientArea(e.ToPoint()));

            CreateTransition<MouseEvent>(moveState, idleState,
                                         e => e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left && !IsInClientArea(e.ToPoint()), 
                                         e => Abort());

            // mover mouse -> finish
            CreateTransition<MouseEvent>(awaitMouseUpState, moveOrFinish,
                                         e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left && !_pointCreator.IsComplete);

            CreateTransition<MouseEvent>(awaitMouseUpState, idleState,
                                         e => e.Type == MouseEventType.MouseUp && e.Button == MouseButtonType.Left && _pointCreator.IsComplete, Finish);

            // move again
            CreateTransition<MouseEvent>(moveOrFinish, moveState,
                                         e => (e.Type == MouseEventType.MouseMove && CanSetPointPosition(e.ToPoint())), AddNewPoint);

            // finish
            CreateTransition<MouseEvent>(moveOrFinish, idleState, e => (e.Type == MouseEventType.MouseDoubleClick && e.Button == MouseButtonType.Left && _pointCreator.CanBeFinished), Finish);
        }

        /// <summary>
        /// Only the visible area from CalculateProjectedRoiBoundingBox is used, and the projected
        /// ROI box is ignored. Rect.Contains counts points on the edges as inside.
        /// </summary>
        protected bool IsInClientArea(Point point)
        {
            Rect roiBoundingBoxProjected;
            Rect visibleArea;
            MyScene.CalculateProjectedRoiBoundingBox(out roiBoundingBoxProjected, out visibleArea);
            return visibleArea.Contains(point);
        }

        /// <summary>
        /// Drops the trailing point that was never placed and ends placement the same way a normal
        /// finish does, so the creator reports a cancel when the placed points cannot be finished.
        /// </summary>
        private void Abort()
        {
            _pointCreator.RemoveLastControlPoint();
            UpdateScenesInTwoPhases();
            Finish(null);
        }

        /// <summary>
        /// Only writes the state machine's current state to the console.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Console.WriteLine("current state: " + StateMachine.CurrentState);
        }
    }
}
