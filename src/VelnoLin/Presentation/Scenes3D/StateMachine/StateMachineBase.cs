using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Interaction;
using System;

namespace VelnoLin.Presentation.Scenes3D.StateMachine;

public class StateMachineBase
{
    protected State m_CurrentState;

    internal State CurrentState => m_CurrentState;

    /// <summary>
    /// The current state changes before the handler runs, so the handler already sees the target
    /// state.
    /// </summary>
    public virtual void ProcessEvent(InputEvent e)
    {
        // Get the next transition
        TransitionBase nextTransition = m_CurrentState?.GetTransition(e);
        if (nextTransition == null)
        {
            return;
        }
        // A transition back to the current state keeps the state and runs its handler (a drag, a
        // wheel turn).
        if (m_CurrentState == nextTransition.NextState)
        {
            nextTransition.ExecuteHandler(e);
            return;
        }
        // Transition to the next state
        m_CurrentState = nextTransition.NextState;
        
        // Execute the handler
        nextTransition.ExecuteHandler(e);

        Console.WriteLine("Transition to: " + (m_CurrentState as InteractionState)?.Description);
    }
}
