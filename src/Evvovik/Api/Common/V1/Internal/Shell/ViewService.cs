/*
 * Creates floating windows and tray icons for add-on views through the layout manager.
 * RegisterFloatingWindow returns a FloatingWindowController built from the layout manager, the
 * categorized configuration, the view and the title. RegisterTrayIcon wraps the callback in a
 * command and registers a traybar item that shows the icon.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Api.Common.V1.Shell;
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using Evvovik.Sidexis.Business.Common.Traybar;
using Evvovik.Sidexis.Presentation.Common.Traybar;
using System;
using System.Windows;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class ViewService : IViewService
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        public ViewService(ILayoutManager layoutManager, IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _layoutManager = layoutManager;
            _categorizedConfiguration = categorizedConfiguration;
        }

        public IFloatingWindowController RegisterFloatingWindow(FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration = null)
        {
            // When no configuration is given, a default one is built with true and fixed sizes, so
            // callers may leave the argument out.
            return new FloatingWindowController(_layoutManager, _categorizedConfiguration, view, title, defaultFloatingWindowConfiguration ?? new DefaultFloatingWindowConfiguration(true, 600, 300, 200, 200, 2000, 1400));
        }

        public void RegisterTrayIcon(FrameworkElement icon, Action callback)
        {
            _layoutManager.RegisterView(_layoutManager.CreateCommandTraybarItem(new CommandTraybarItemModel(new FenterixUICommand(callback), icon, null)));
        }
    }
}
