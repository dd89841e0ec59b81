using System;

namespace Evvovik.Api.AppServices.CommonClientModule.Events
{
    /// <summary>
    ///     Events for notification to navigate to a specific page
    /// </summary>
    internal class NavigationEvents
    {
        /// <summary>
        /// Static handlers carry the target identifier as the event argument.
        /// </summary>
        internal static EventHandler<Guid> RequestNavigationToMediaWorkspaceHandler;

        internal static EventHandler<Guid> RequestNavigationToDeviceSelectionHandler;
    }
}
