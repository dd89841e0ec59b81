using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace Evvovik.Presentation.Imaging3D.Tools.Behaviors
{
    /// <summary>
    /// Works in combination with the FullSizeViewBehavior to control state of several behaviors.
    /// </summary>
    public class FullSizeViewControllerBehavior : Behavior<FrameworkElement>
    {
        private readonly List<FullSizeViewBehavior> _registeredBehaviours = new List<FullSizeViewBehavior>();

        /// <summary>
        /// Gets/sets true for the inspector to be visible, else it will be hidden.
        /// </summary>
        public bool? InspectorVisibleState { get; set; }

        private List<FullSizeViewBehavior> RegisteredBehaviours
        {
            get
            {
                return _registeredBehaviours;
            }
        }

        /// <summary>
        /// Registers a full size view behaviour.
        /// </summary>
        /// <param name="behavior">The behaviour.</param>
        public void Register(FullSizeViewBehavior behavior)
        {
            // Registering twice is ignored, so each behaviour is notified at most once per Notify.
            if (RegisteredBehaviours.Contains(behavior))
            {
                return;
            }

            RegisteredBehaviours.Add(behavior);
        }

        /// <summary>
        /// Unregisters a full size view behaviour.
        /// </summary>
        /// <param name="behavior">The behaviour.</param>
        public void Unregister(FullSizeViewBehavior behavior)
        {
            if (RegisteredBehaviours.Contains(behavior))
            {
                RegisteredBehaviours.Remove(behavior);
            }
        }

        /// <summary>
        /// Notifies ALL other behaviours that the visibility has changed.
        /// </summary>
        /// <param name="behavior">The behaviour the notification comes from.</param>
        public void Notify(FullSizeViewBehavior behavior)
        {
            // The sender is skipped so it does not react to its own change. The list must not be
            // changed by OnGroupStateChanged during this loop, or the enumeration throws.
            foreach (var registeredBehavior in RegisteredBehaviours)
            {
                if (registeredBehavior != behavior)
                {
                    registeredBehavior.OnGroupStateChanged();
                }
            }
        }
    }
}
