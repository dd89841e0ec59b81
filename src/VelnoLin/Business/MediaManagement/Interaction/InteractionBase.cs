/*
 * Gives each derived tool three lifecycle events and the Start, Finish and Cancel methods that
 * raise them, passing the tool itself as the argument. Each event has its own weak handler list,
 * which is replaced on every add or remove. Nothing here enforces an order, so Finish or Cancel
 * can run without Start, and repeated calls raise the same event again.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Gives every tool started, finished and cancelled events held in WeakMulticastDelegate
    /// lists.
    /// </summary>
    public abstract class InteractionBase : IInteraction
    {
        /// <summary>
        /// Each list is seeded with a do-nothing handler, created through CombineUnique from a null
        /// starting list.
        /// </summary>
        private WeakMulticastDelegate _interactionFinishedHandlers = WeakMulticastDelegate.CombineUnique(null, new Action<IInteraction>(interaction => { }));
        private WeakMulticastDelegate _interactionStartedHandlers = WeakMulticastDelegate.CombineUnique(null, new Action<IInteraction>(interaction => { }));
        private WeakMulticastDelegate _interactionCanceledHandlers = WeakMulticastDelegate.CombineUnique(null, new Action<IInteraction>(interaction => { }));

        public event Action<IInteraction> InteractionFinished
        {
            add => _interactionFinishedHandlers = WeakMulticastDelegate.CombineUnique(_interactionFinishedHandlers, value);
            remove => _interactionFinishedHandlers = WeakMulticastDelegate.Remove(_interactionFinishedHandlers, value);
        }

        public event Action<IInteraction> InteractionStarted
        {
            add => _interactionStartedHandlers = WeakMulticastDelegate.CombineUnique(_interactionStartedHandlers, value);
            remove => _interactionStartedHandlers = WeakMulticastDelegate.Remove(_interactionStartedHandlers, value);
        }

        public event Action<IInteraction> InteractionCanceled
        {
            add => _interactionCanceledHandlers = WeakMulticastDelegate.CombineUnique(_interactionCanceledHandlers, value);
            remove => _interactionCanceledHandlers = WeakMulticastDelegate.Remove(_interactionCanceledHandlers, value);
        }

        /// <summary>
        /// Handlers receive this instance, so one subscriber shared by several tools can tell which
        /// one started.
        /// </summary>
        public void Start()
        {
            _interactionStartedHandlers?.InvokeSafe(this);
        }

        public void Finish()
        {
            _interactionFinishedHandlers?.InvokeSafe(this);
        }

        public void Cancel()
        {
            _interactionCanceledHandlers?.InvokeSafe(this);
        }
    }
}
