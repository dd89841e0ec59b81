/*
 * Holds a transition's target state, leaving event matching and handling to subclasses, which
 * states and the machine call through these two methods.
 */
using VelnoLin.Presentation.Common.InputEvents;

namespace VelnoLin.Presentation.Scenes3D.StateMachine;

public abstract class TransitionBase
{
    private State m_NextState;

    public TransitionBase(State endState)
    {
        m_NextState = endState;
    }

    internal abstract bool CanExecute(InputEvent e);
    internal abstract void ExecuteHandler(InputEvent e);

    internal State NextState => m_NextState;
}
