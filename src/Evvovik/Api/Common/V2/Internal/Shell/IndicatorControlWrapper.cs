/*
 * Turns a view into a shell indicator whose view opens in a floating window. The constructor fills
 * the base indicator's properties, using the view's runtime type name as the Id. The overrides
 * supply the title, the configuration store and a default layout built from the floating window
 * settings. That layout allows floating and disallows docking.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Indication;
using Evvovik.Api.Common.V2.Shell;
using System.Windows;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class IndicatorControlWrapper : IndicatorControl
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        private readonly DefaultFloatingWindowConfiguration _defaultFloatingWindowConfiguration;
        private readonly string _title;

        public IndicatorControlWrapper(IFenterixCategorizedConfiguration categorizedConfiguration, FrameworkElement view, string title,
            DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            IndicationMode = IndicationMode.ViewIndicator;
            OpenedView = view;
            _title = title;
            _defaultFloatingWindowConfiguration = defaultFloatingWindowConfiguration;

            OpenViewHeaderContent = title;
            // Two views of the same runtime type therefore get the same Id.
            Id = view.GetType().FullName;
        }

        public override bool RemainVisibleInFullscreenMode => true;

        public override string ViewTitle => _title;

        public override Uri PreviewUri => null;

        protected override IFenterixCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        /// <summary>
        /// The configured height and width serve both as the current size and as the floating
        /// window size. Docking and panel resizing are off, while window resizing and the floating
        /// min and max bounds come from the configuration.
        /// </summary>
        protected override DockableViewConfiguration GetDefaultViewConfig()
        {
            return new DockableViewConfiguration
            {
                CurrentState = DockAbleViewState.Floating,
                CurrentHeight = _defaultFloatingWindowConfiguration.Height,
                CurrentWidth = _defaultFloatingWindowConfiguration.Width,
                IsDockAble = false,
                IsFloatAble = true,
                IsActive = false,
                IsPanelResizeAble = false,
                IsWindowResizeAble = _defaultFloatingWindowConfiguration.IsWindowResizeable,

                FloatingWindowLeft = double.MaxValue,
                FloatingWindowTop = double.MaxValue,
                FloatingWindowHeigth = _defaultFloatingWindowConfiguration.Height,
                FloatingWindowWidth = _defaultFloatingWindowConfiguration.Width,
                FloatingMaxHeight = _defaultFloatingWindowConfiguration.FloatingMaxHeight,
                FloatingMaxWidth = _defaultFloatingWindowConfiguration.FloatingMaxWidth,
                FloatingMinHeight = _defaultFloatingWindowConfiguration.FloatingMinHeight,
                FloatingMinWidth = _defaultFloatingWindowConfiguration.FloatingMinWidth
            };
        }
    }
}
