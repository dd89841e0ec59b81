/*
 * Builds a typed state machine on the shared event loop: states must be made through CreateState
 * so the machine registers them, transitions join two registered states with a per-event-type
 * condition and handler, and SetInitialState picks where event processing starts.
 */
using System.Collections.Generic;
using VelnoLin.Presentation.Common.InputEvents;
using System;

namespace VelnoLin.Presentation.Scenes3D.StateMachine;

public class StateMachine<TState> : StateMachineBase where TState : State, new()
{
    private List<TState> m_States;

    /// <summary>
    /// Stays null until SetInitialState is called, so events are ignored before then.
    /// </summary>
    public TState CurrentState => (TState)m_CurrentState;

    public StateMachine()
    {
        m_States = new List<TState>();
    }

    /// <summary>
    /// Only states made here are registered; CreateTransition and SetInitialState refuse any other
    /// instance.
    /// </summary>
    public TState CreateState()
    {
        var newState = new TState();
        m_States.Add(newState);
        return newState;
    }

    public void CreateTransition<TEvent>(TState start, TState end, Func<TEvent, bool> canExecute, Action<TEvent> execute) where TEvent : InputEvent
    {
        if (start == null)
        {
            throw new ArgumentNullException("The start state is null.");
        }
        if (end == null)
        {
            throw new ArgumentNullException("The end state is null.");
        }
        // A state built with new, or taken from another machine, is refused even if its type
        // matches.
        if (!(m_States.Contains(start) && m_States.Contains(end)))
        {
            throw new InvalidOperationException("Creating transition with a non-existent state.");
        }
        // The transition lives on the start state; when its condition accepts an event,
        // ProcessEvent moves to the end state and runs the handler.
        start.AddTransition(new Transition<TState, TEvent>(end, canExecute, execute));
    }

    public void SetInitialState(TState state)
    {
        if (state != null && !m_States.Contains(state))
        {
            throw new InvalidOperationException("Setting a non-existent state as the starting state.");
        }
        // Null is allowed here, which clears the current state so later events are ignored.
        m_CurrentState = state;
    }
}
