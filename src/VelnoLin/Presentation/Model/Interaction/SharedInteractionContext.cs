/*
 * Holds a single current interaction context and notifies subscribers whenever it is assigned.
 */
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System;
using System.Windows;
using System.Windows.Controls;
using QuikGraph;
using VelnoLin.Presentation.Common;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Presentation.Model.Interaction
{
    public class SharedInteractionContext
    {
        public SharedInteractionContext(InteractionContext initialContext)
        {
            Current = initialContext;
        }

        private InteractionContext m_currentContext;

        /// <summary>
        /// shared interaction context - same for all scenes, regions, etc.
        /// </summary>
        public event EventHandler InteractionContextChanged;

        public InteractionContext Current
        {
            get => m_currentContext;
            set
            {
                // Every assignment raises the event, even when the same context is assigned again.
                m_currentContext = value;
                // The event is raised only after the field is updated, so handlers that read
                // Current see the new context.
                InteractionContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
