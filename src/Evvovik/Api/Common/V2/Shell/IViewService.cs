using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Shell
{
    public interface IViewService
    {
        /// <summary>
        /// The returned controller opens, closes and releases the window.
        /// </summary>
        IFloatingWindowController RegisterFloatingWindow(FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration = null);

        /// <summary>
        /// The callback runs when the tray icon is activated.
        /// </summary>
        void RegisterTrayIcon(FrameworkElement icon, Action callback);
    }
}
