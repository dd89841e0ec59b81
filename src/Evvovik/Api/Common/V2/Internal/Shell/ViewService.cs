/*
 * Registers API views with the shell layout. Floating windows get a controller built from the
 * layout manager and the configuration store, and tray icons run a callback.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Sidexis.Business.Common.Traybar;
using Evvovik.Sidexis.Presentation.Common.Traybar;
using System.Windows;

namespace Evvovik.Api.Common.V2.Internal.Shell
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

        public IFloatingWindowController RegisterFloatingWindow(FrameworkElement view, string title,
            DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration = null)
        {
            // When no configuration is given, a fixed default configuration is created on each
            // call.
            var defaultConfig = defaultFloatingWindowConfiguration ??
                                new DefaultFloatingWindowConfiguration(true, 600, 300, 200, 200, 2000, 1400);
            // Each call creates a new controller, and the view and title are handed on unchanged.
            return new FloatingWindowController(_layoutManager, _categorizedConfiguration, view, title,
                defaultConfig);
        }

        /// <summary>
        /// The tray item is created and registered in one step, and no handle is returned to the
        /// caller.
        /// </summary>
        public void RegisterTrayIcon(FrameworkElement icon, Action callback)
        {
            // The callback is wrapped in an FenterixUICommand, and the icon element becomes the tray
            // item's visual.
            _layoutManager.RegisterView(
                _layoutManager.CreateCommandTraybarItem(new CommandTraybarItemModel(new VelnoLin.Presentation.Common.Commands.FenterixUICommand(callback), icon, null)));
        }
    }
}
