/*
 * Narrows an interactor's host to a specific context type, so subclasses get a typed host.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Interaction
{
    public abstract class Interactor<TContext> : Interactor where TContext : class, IInteractionHost
    {
        protected Interactor(PriorityInfo priority, TContext frame) : base(priority, frame) { }

        /// <summary>
        /// Hides the base property; the cast can't fail because the constructor only accepts a
        /// TContext.
        /// </summary>
        public TContext? MyContext => base.MyContext as TContext;
    }
}
