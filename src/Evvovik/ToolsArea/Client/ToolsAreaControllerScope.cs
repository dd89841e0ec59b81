/*
 * Pairs an open tools area view with the handle that closes it, as kept by the controller while
 * the area is open.
 */
using System;

namespace Evvovik.ToolsArea.Client
{
    internal class ToolsAreaControllerScope
    {
        internal ToolsAreaControllerScope(ToolsAreaView view, IDisposable disposeHandle)
        {
            View = view;
            CloseHandle = disposeHandle;
        }

        internal ToolsAreaView View { get; }

        public IDisposable CloseHandle { get; }
    }
}
