using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.PrioritizedItems;
using VelnoLin.Presentation.Model.Selection;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Provides an interface for wrapping up an <see cref="IInteractionHost"/> instance.
    /// </summary>
    public abstract class InteractorBase : PrioritizedPromotableItem, IInteractor
    {
        /// <summary>
        /// The <see cref="IInteractionHost"/> for this instance.
        /// </summary>
        private readonly IInteractionHost m_myContext;

        /// <summary>
        /// The <see cref="InteractorGroup"/> holding this <see cref="Interactor"/>.
        /// </summary>
        private InteractorGroup m_parent;

        protected InteractorBase(PriorityInfo priority, IInteractionHost context) : base (priority)
        {
            // The host is fixed for the object's lifetime and never reassigned, so MyContext never
            // returns null after construction.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            m_myContext = context;
        }

        public IInteractionHost MyContext => m_myContext;

        /// <summary>
        /// Gets or sets the parent group of this interactor.
        /// </summary>
        internal InteractorGroup Parent
        {
            // Parent stays null until a group assigns it, and Controller and SelectionController
            // read through it.
            get
            {
                return m_parent;
            }

            set
            {
                m_parent = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="InteractionController"/> currently in use.
        /// </summary>
        protected virtual InteractionController Controller => Parent.Controller;

        /// <summary>
        /// Gets the <see cref="SelectionController"/> implemented in terms of the <see cref="Controller"/>.
        /// </summary>
        protected virtual SelectionController? SelectionController => Parent.SelectionController;

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Subclasses release their own resources by overriding the protected overload, and
            // this entry point stays the same for all of them.
            Dispose(true);
            // Finalization is suppressed because Dispose(true) has already run the cleanup that a
            // finalizer would otherwise perform.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs all programmed tasks for disposing.
        /// </summary>
        /// <param name="disposing">Indicates whether to clean up managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
