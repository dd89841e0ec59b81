using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction.Extensions
{
    /// <summary>
    /// Defines a host element for an <see cref="IInteraction"/>.
    /// This allows the implementation of interaction logic to live within both the library that controls the UI, and the implementation of the UI itself.
    /// </summary>
    public static class IInteractionHostExtensions
    {
        /// <summary>
        /// Attempts to find an interaction of type <typeparamref name="TInteraction"/> within the host's <see cref="IInteractionHost.Interaction"/>.
        /// It will determine if <paramref name="interactionHost"/> can handle that type of interaction by checking that instance if no type is found.
        /// </summary>
        /// <typeparam name="TInteraction">The type of interaction to check the <paramref name="interactionHost"/> against.</typeparam>
        /// <param name="interactionHost">The interaction host to check for the presence of (or applicability to) <typeparamref name="TInteraction"/></param>
        /// <returns>True if <paramref name="interactionHost"/> matches that type of interaction.</returns>
        public static bool CanToggle<TInteraction>(this IInteractionHost interactionHost)
            where TInteraction : class, IInteraction, new()
        {
            // A host already in this mode can always toggle it off. Otherwise a throwaway instance
            // is built only to ask the host whether it supports the mode.
            return interactionHost?.Interaction is TInteraction
                   || interactionHost.CanHandleInteraction(new TInteraction());
        }

        /// <summary>
        /// Determines if an interaction is already set to that interaction.
        /// </summary>
        /// <typeparam name="TInteraction">The type of interaction to check the <paramref name="interactionHost"/> against.</typeparam>
        /// <param name="interactionHost">The interaction host to check for the presence of <typeparamref name="TInteraction"/></param>
        /// <returns>True if <paramref name="interactionHost"/>'s current interaction is <typeparamref name="TInteraction"/>.</returns>
        public static bool IsSetTo<TInteraction>(this IInteractionHost interactionHost)
            where TInteraction : class, IInteraction
        {
            return interactionHost?.Interaction is TInteraction;
        }

        /// <summary>
        /// Toggles <paramref name="interactionHost"/>'s current interaction between <typeparamref name="TInteraction"/> and <see cref="NoSpecificInteraction"/>.
        /// </summary>
        /// <remarks>
        /// If <paramref name="interactionHost"/>'s current interaction is <c>null</c>, this method
        /// will instantiate an instance of <typeparamref name="TInteraction"/> and set it to the current interaction.
        /// </remarks>
        /// <typeparam name="TInteraction">The type of interaction to toggle <paramref name="interactionHost"/> against.</typeparam>
        /// <param name="interactionHost">The interaction host to toggle.</param>
        public static void Toggle<TInteraction>(this IInteractionHost interactionHost)
            where TInteraction : class, IInteraction, new()
        {
            // The next state is read from the current interaction before anything is set, so the
            // host sees a single change.
            var nextState = GetNextToggleState<TInteraction>(interactionHost);
            interactionHost.SetInteraction(nextState);
        }

        /// <summary>
        /// Gets the next toggle state for a given toggle context based on the current context.
        /// </summary>
        /// <typeparam name="TToggleContext">The type of the toggle context.</typeparam>
        /// <param name="interactionHost">The interaction host.</param>
        /// <returns>The next toggle state.</returns>
        private static IInteraction GetNextToggleState<TToggleContext>(this object interactionHost)
            where TToggleContext : class, IInteraction, new()
        {
            // Toggling the active mode clears it to NoSpecificInteraction. Any other current mode,
            // including null, is replaced by a new instance. For example, with tilt active,
            // Toggle<ZoomClickInteraction> switches straight to zoom.
            return ((IInteractionHost)interactionHost).Interaction is TToggleContext
                ? new NoSpecificInteraction()
                : new TToggleContext();
        }
    }
}
