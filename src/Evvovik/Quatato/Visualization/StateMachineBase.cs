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

                // InteractionState targets are logged by their description; any other
                // State type is logged by its string form.
                InteractionState interactionState = (object)m_CurrentState as InteractionState;
                Console.WriteLine("Transition to: " + (interactionState != null ? interactionState.Description : Convert.ToString(m_CurrentState)));
            }
        }
    }
}
