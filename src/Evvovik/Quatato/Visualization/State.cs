/*
 * A state holds its outgoing transitions in the order they were added. GetTransition returns the
 * first one whose CanExecute accepts the event, or null when none does, so earlier transitions
 * take priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    public class State
    {
        /// <summary>
        /// Protected so that derived classes have access (through this.m_Transitions...)
        /// </summary>
        protected List<TransitionBase> m_Transitions = new List<TransitionBase>();

        internal void AddTransition(TransitionBase transition)
        {
            if (transition == null)
                throw new ArgumentNullException();
            m_Transitions.Add(transition);
        }

        internal TransitionBase GetTransition(InputEvent e)
        {
            // ToArray makes CanExecute run on every transition, not only up to the first match,
            // before the first match is picked.
            var firstTransition = m_Transitions.Where(transition => transition.CanExecute(e)).ToArray();
            if (firstTransition == null || firstTransition.Length == 0)
                return null;
            return firstTransition.First();
        }
    }
}
