/*
 * Holds static, publicly assignable event handler fields that other code sets and raises, to close
 * the browser or show a settings Uri.
 */
using System;

namespace Evvovik.Api.AppServices.CommonClientModule.Events
{
    /// <summary>
    ///     Make some events public
    /// </summary>
    public class EventDispatcher
    {
        public static EventHandler RequestBrowserCloseEventHandler;
        public static EventHandler<Uri> RequestShowSettingsUrlEventHandler;
    }
}
