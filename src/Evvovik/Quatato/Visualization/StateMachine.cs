/*
 * Typed state machine that creates each state with new TState and records it. Transitions can be
 * wired only between states it created, and the initial state must be one of them. The current
 * state lives in the base field m_CurrentState and is cast back to TState for callers.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
    public class StateMachine<TState> : StateMachineBase where TState : State, new()
    {
        private List<TState> m_States = new List<TState>();

        public TState CurrentState
        {
            get { return (TState) m_CurrentState; }
        }

        public TState CreateState()
        {
            var state = new TState();
            m_States.Add(state);
            return state;
        }

        /// <summary>
        /// The transition is stored on the start state and points at the end state. canExecute and
        /// execute are typed to the event subclass TEvent.
        /// </summary>
        public void CreateTransition<TEvent>(TState start, TState end, Func<TEvent, bool> canExecute, Action<TEvent> execute)
            where TEvent : InputEvent
        {
            if (start == null)
                throw new ArgumentNullException("The start state is null.");
            if (end == null)
                throw new ArgumentNullException("The end state is null.");
            // Both states must come from CreateState on this machine, so a state built elsewhere
            // or by another machine is rejected.
            if (!m_States.Contains(start) || !m_States.Contains(end))
                throw new InvalidOperationException("Creating transition with a non-existent state.");
            start.AddTransition(new Transition<TState, TEvent>(end, canExecute, execute));
        }

        public void SetInitialState(TState state)
        {
            // Null is allowed and clears the current state, but a non-null state must belong to
            // this machine.
            if (state != null && !m_States.Contains(state))
                throw new InvalidOperationException("Setting a non-existent state as the starting state.");
            m_CurrentState = state;
        }
    }
}
