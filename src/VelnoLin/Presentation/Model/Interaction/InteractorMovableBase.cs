/*
 * Implements drag-to-move handling for a media frame as a four-state machine: idle, hover, pressed
 * (start) and moving. The constructor builds the states and wires mouse and key transitions
 * between them. Subclasses supply the hit test, the movement limit and the actions run on the
 * transitions.
 */
namespace VelnoLin.Presentation.Model.Interaction
{
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Presentation.Common.InputEvents;
    using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
    using System;
    using System.Windows;
    using System.Windows.Input;

    public abstract class InteractorMovableBase<TFrame> : Interactor<TFrame> where TFrame : class, IMediaFrameModel
    {
        /// <summary>
        /// This class never reads or writes this value itself; subclasses decide what it holds
        /// through LastPos.
        /// </summary>
        private Point lastPos;

        protected Point LastPos
        {
            get
            {
                return this.lastPos;
            }
            set
            {
                this.lastPos = value;
            }
        }

        protected InteractorMovableBase(PriorityInfo priority, TFrame frame, IInteraction idleCursor, IInteraction hoverCursor, IInteraction startCursor, IInteraction moveCursor) : base(priority, frame)
        {
            // Each state pairs a cursor with a response level: idle declares no interest, hover
            // only changes the cursor, and pressed and moving claim responsibility for the input.
            var idleState = CreateState(idleCursor, InteractorResponse.NoInterest);
            var hoverState = CreateState(hoverCursor, InteractorResponse.CursorChange);
            var startState = CreateState(startCursor, InteractorResponse.Responsible);
            var moveState = CreateState(moveCursor, InteractorResponse.Responsible);

            // The machine starts idle in the select context.
            SetInitialState(InteractionContexts.SelectContext, idleState);

            // Plain mouse moves with no button switch between idle and hover, based only on the
            // subclass hit test.
            CreateTransition<MouseEvent>(idleState, hoverState, e => (e.Type == MouseEventType.Move) && (e.Button == MouseButtonType.None) && IsMouseOverMovable(e), e => { });
            CreateTransition<MouseEvent>(hoverState, idleState, e => (e.Type == MouseEventType.Move) && (e.Button == MouseButtonType.None) && !IsMouseOverMovable(e), e => { });
            CreateTransition<MouseEvent>(hoverState, startState, e => (e.Type == MouseEventType.Down) && (e.Button == MouseButtonType.Left), e => { });
            CreateTransition<MouseEvent>(startState, hoverState, e => (e.Type == MouseEventType.Up) && (e.Button == MouseButtonType.Left), e => { });
            // Leaving the area while still pressed drops back to hover without ever calling
            // StartToMove.
            CreateTransition<MouseEvent>(startState, hoverState, e => (e.Type == MouseEventType.Leave) && (e.Button == MouseButtonType.Left), e => { });
            // A press alone does not start a move; only the first left-button move after it calls
            // StartToMove.
            CreateTransition<MouseEvent>(startState, moveState, e => (e.Type == MouseEventType.Move) && (e.Button == MouseButtonType.Left), StartToMove);
            // This is a self-transition, so a move that CanMoveTo rejects matches no transition
            // and MoveToMove is not called.
            CreateTransition<MouseEvent>(moveState, moveState, e => (e.Type == MouseEventType.Move) && (e.Button == MouseButtonType.Left) && CanMoveTo(new Point(e.X, e.Y)), MoveToMove);
            CreateTransition<MouseEvent>(moveState, hoverState, e => (e.Type == MouseEventType.Up) && (e.Button == MouseButtonType.Left), MoveToHover);
            // Escape goes straight to idle rather than hover, calling Abort on the way.
            CreateTransition<KeyEvent>(moveState, idleState, e => (e.Type == KeyEventType.KeyDown) && (e.Key == Key.Escape), Abort);
        }

        protected abstract bool IsMouseOverMovable(MouseEvent me);
        protected abstract void StartToMove(MouseEvent me);
        protected abstract bool CanMoveTo(Point p);
        protected abstract void MoveToHover(MouseEvent me);
        protected abstract void MoveToMove(MouseEvent me);
        protected abstract void Abort(KeyEvent e);
    }
}
