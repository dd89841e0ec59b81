using System;

namespace Evvovik.Quatato.Visualization
{
    public class StateMachineBase
    {
        protected State m_CurrentState;

        internal State CurrentState
        {
            get
            {
                return m_CurrentState;
            }
        }

        /// <summary>
        /// Runs at most one transition per event; with no current state or no matching transition
        /// the event is ignored.
        /// </summary>
        public virtual void ProcessEvent(InputEvent e)
        {
            if (m_CurrentState == null)
                return;

            TransitionBase transition = m_CurrentState.GetTransition(e);
            if (transition == null)
                return;

            // The handler runs while m_CurrentState is still the old state, so handlers see the
            // state being left.
            transition.ExecuteHandler(e);

            //Switches to the new state.
            if (!object.ReferenceEquals(m_CurrentState, transition.NextState))
            {
                m_CurrentState = transition.NextState;

                // The cast assumes every state reached here is an InteractionState; any other
                // State type throws InvalidCastException.
                Console.WriteLine("Transition to: " + ((InteractionState)(object)m_CurrentState).Description);
            }
        }
    }
}
