using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Gives every tool started, finished and cancelled events held in PriroNixMulticastDelegate
    /// lists.
    /// </summary>
    public abstract class InteractionBase : IInteraction
    {
        /// <summary>
        /// Each list is seeded with an empty handler, so the lists start out non-null.
        /// </summary>
        private PriroNixMulticastDelegate _interactionFinishedHandlers = PriroNixMulticastDelegate.CombineUnique(null, new Action<IInteraction>(interaction => { }));
        private PriroNixMulticastDelegate _interactionStartedHandlers = PriroNixMulticastDelegate.CombineUnique(null, new Action<IInteraction>(interaction => { }));
        private PriroNixMulticastDelegate _interactionCanceledHandlers = PriroNixMulticastDelegate.CombineUnique(null, new Action<IInteraction>(interaction => { }));

        /// <summary>
        /// Add uses CombineUnique, so adding the same handler twice is meant to leave one entry.
        /// </summary>
        public event Action<IInteraction> InteractionFinished
        {
            add => _interactionFinishedHandlers = PriroNixMulticastDelegate.CombineUnique(_interactionFinishedHandlers, value);
            remove => _interactionFinishedHandlers = PriroNixMulticastDelegate.Remove(_interactionFinishedHandlers, value);
        }

        public event Action<IInteraction> InteractionStarted
        {
            add => _interactionStartedHandlers = PriroNixMulticastDelegate.CombineUnique(_interactionStartedHandlers, value);
            remove => _interactionStartedHandlers = PriroNixMulticastDelegate.Remove(_interactionStartedHandlers, value);
        }

        public event Action<IInteraction> InteractionCanceled
        {
            add => _interactionCanceledHandlers = PriroNixMulticastDelegate.CombineUnique(_interactionCanceledHandlers, value);
            remove => _interactionCanceledHandlers = PriroNixMulticastDelegate.Remove(_interactionCanceledHandlers, value);
        }

        /// <summary>
        /// These methods only raise events; nothing here tracks state, so Finish or Cancel may run
        /// without Start, or more than once.
        /// </summary>
        public void Start()
        {
            // InvokeSafe is used instead of a plain delegate call.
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
