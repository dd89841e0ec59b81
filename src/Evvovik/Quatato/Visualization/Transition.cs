using System;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A transition fires only for events of type TEvent; a null condition means any such event is
    /// accepted.
    /// </summary>
    public class Transition<TState, TEvent> : TransitionBase where TState : State where TEvent : InputEvent
    {
        //The condition for the response to the input event.
        private Func<TEvent, bool> m_CanExecute;

        //The Action that will be invoked when the conditions are met.
        private Action<TEvent> m_Execute;

        internal Transition(TState endState, Func<TEvent, bool> canExecute, Action<TEvent> execute)
            : base(endState)
        {
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        //Determines whether the transition should be performed with given input event.
        internal override bool CanExecute(InputEvent e)
        {
            // Events of another type fail here instead of throwing, so one state can hold
            // transitions for several event types.
            TEvent eCast = e as TEvent;
            if (eCast == null)
                return false;

            if (m_CanExecute == null)
                return true;

            return m_CanExecute.Invoke(eCast);
        }

        //Performs the transition action.
        internal override void ExecuteHandler(InputEvent e)
        {
            // The cast cannot fail when callers first checked CanExecute, which already rejected
            // other types; a null action does nothing.
            if (m_Execute != null)
                m_Execute.Invoke((TEvent)e);
        }
    }

    public abstract class TransitionBase
    {
        private State m_NextState;

        internal abstract bool CanExecute(InputEvent e);

        internal abstract void ExecuteHandler(InputEvent e);

        internal State NextState
        {
            get
            {
                return m_NextState;
            }
        }

        /// <summary>
        /// The next state may be the same state, which the state machine treats as staying put
        /// without a switch.
        /// </summary>
        public TransitionBase(State endState)
        {
            m_NextState = endState;
        }
    }
}
