/*
 * Static handler slots that ClientContextExtensions raises from a background task with a parsed
 * order Guid.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.Events
{
    internal class NavigationEvents
    {
        internal static EventHandler<Guid> RequestNavigationToMediaWorkspaceHandler;

        internal static EventHandler<Guid> RequestNavigationToDeviceSelectionHandler;
    }
}
