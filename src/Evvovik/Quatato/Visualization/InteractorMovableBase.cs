/*
 * Defines the mouse state machine shared by the drag interactors: idle, hover, start and move
 * states, each with its own cursor, plus the transitions between them. Subclasses supply the hit
 * test and the action run on each transition. They also share _lastPos for moves based on deltas.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows;
    using System.Windows.Input;

    public abstract class InteractorMovableBase : Interactor<Scene>
    {
        #region Fields

        protected Point _lastPos; // last known mouse position in canvas coords

        #endregion

        #region Constructors

        protected InteractorMovableBase(PriorityInfo priority, Scene scene, MouseButtonType buttonType, Cursor idleCursor, Cursor hoverCursor, Cursor startCursor, Cursor moveCursor)
			: base (priority, scene)
        {
            // Subclasses can overwrite this value in their own constructors, which run after this
            // one.
            _delayedUpdateTime = 350;
			var idleState = CreateState(idleCursor);
            var hoverState = CreateState(hoverCursor);
            var startState = CreateState(startCursor);
			var moveState = CreateState(moveCursor);
			SetInitialState(InteractionContexts.SelectContext, idleState);
            // Hover is entered only on a button-free move over the movable. Entering or leaving
            // hover re-renders the scene.
            CreateTransition<MouseEvent>(idleState, hoverState, e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.None && IsMouseOverMovable(e),
                                         e => MyScene.RenderScene());
			CreateTransition<MouseEvent>(hoverState, idleState, e => e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.None && !IsMouseOverMovable(e),
                                         e => MyScene.RenderScene());
			// A press only arms the drag. Nothing moves until the first move with the button held,
			// which calls StartToMove.
			CreateTransition<MouseEvent>(hoverState, startState, e => e.Type == MouseEventType.MouseDown && e.Button == buttonType);
			CreateTransition<MouseEvent>(startState, hoverState, e => e.Type == MouseEventType.MouseUp && e.Button == buttonType);
            // Losing capture before any move drops back to hover, the same as a release.
            CreateTransition<MouseEvent>(startState, hoverState, e => e.Type == MouseEventType.LostMouseCapture && e.Button == buttonType);
			CreateTransition<MouseEvent>(startState, moveState, e => e.Type == MouseEventType.MouseMove && e.Button == buttonType, StartToMove);
			// CanMoveTo receives the raw cursor point. A move it rejects matches none of these
			// transitions.
			CreateTransition<MouseEvent>(moveState, moveState, e => e.Type == MouseEventType.MouseMove && e.Button == buttonType && CanMoveTo(new Point(e.X, e.Y)), MoveToMove);
			CreateTransition<MouseEvent>(moveState, hoverState, e => e.Type == MouseEventType.MouseUp && e.Button == buttonType, MoveToHover);
			// Escape goes straight to idle, not hover, by way of Abort.
			CreateTransition<KeyEvent>(moveState, idleState, e => e.Type == KeyEventType.KeyDown && e.Key == Key.Escape, Abort);
		}

        #endregion

		#region Properties
		/// <summary>
		/// Target of the drag. Subclasses set it; this class never does.
		/// </summary>
		protected IMovable Movable { get; set; }

        #endregion

        #region Protected methods

        protected abstract bool IsMouseOverMovable(MouseEvent me);
    
		protected abstract void StartToMove(MouseEvent me);

		protected abstract bool CanMoveTo(Point p);

        protected abstract void MoveToHover(MouseEvent me);

        protected abstract void MoveToMove(MouseEvent me);

        protected abstract void Abort(KeyEvent e);
        #endregion
    }
}
