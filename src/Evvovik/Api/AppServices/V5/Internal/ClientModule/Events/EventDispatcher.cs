/*
 * Holds a static, publicly settable handler slot for browser-close requests.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule.Events
{
    public class EventDispatcher
    {
        public static EventHandler RequestBrowserCloseEventHandler;
    }
}
