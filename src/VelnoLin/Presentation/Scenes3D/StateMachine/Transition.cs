using VelnoLin.Presentation.Common.InputEvents;
using System;

namespace VelnoLin.Presentation.Scenes3D.StateMachine;

public class Transition<TState, TEvent> : TransitionBase
    where TState : State
    where TEvent : InputEvent
{
    private Func<TEvent, bool> m_CanExecute;
    private Action<TEvent> m_Execute;

    internal Transition(TState endState, Func<TEvent, bool> canExecute, Action<TEvent> execute) : base(endState)
    {
        m_Execute = execute;
        m_CanExecute = canExecute;
    }

    /// <summary>
    /// Events of another type are refused, so one state can hold transitions for several event types;
    /// a null condition accepts every event of the type.
    /// </summary>
    internal override bool CanExecute(InputEvent e)
    {
        var eCast = e as TEvent;
        if (eCast == null)
            return false;

        return m_CanExecute == null || m_CanExecute(eCast);
    }

    /// <summary>
    /// A null handler does nothing. An event that is not a TEvent throws InvalidCastException here.
    /// </summary>
    internal override void ExecuteHandler(InputEvent e)
    {
        // Send the event to the handler
        m_Execute?.Invoke((TEvent)e);
    }
}
