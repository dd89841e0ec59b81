/*
 * A state keeps its outgoing transitions in insertion order and, for each input event, hands the
 * machine the first one whose condition accepts it, or null so the machine stays put.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions;
using VelnoLin.Presentation.Common.InputEvents;

namespace VelnoLin.Presentation.Scenes3D.StateMachine;

public class State
{
    protected List<TransitionBase> m_Transitions;

    public State()
    {
        m_Transitions = new List<TransitionBase>();
    }

    internal void AddTransition(TransitionBase transition)
    {
        if (transition == null)
        {
            // A null transition is refused here rather than failing later when events are matched.
            throw new ArgumentNullException();
        }
        m_Transitions.Add(transition);
    }

    internal TransitionBase GetTransition(InputEvent e)
    {
        // Every transition is tested, in the order added; when several accept an event, the
        // earliest added wins.
        var availableTransitions = m_Transitions.Where(transition => transition.CanExecute(e)).ToArray();

        // Return null if there are no possible transitions
        if (availableTransitions == null || availableTransitions.Length == 0)
        {
            return null;
        }

        // May be more than one available transitions
        return availableTransitions.First();
    }

}
