/*
 * Shows a caller-supplied view as an indicator control whose opened view is a floating window. The
 * constructor sets indication to indicator-only plus open-view-only and uses the title as both
 * header and ViewTitle. It takes the view's full type name as Id. GetDefaultViewConfig supplies
 * the floating layout built from DefaultFloatingWindowConfiguration, and the categorized
 * configuration reaches the base class through CategorizedConfiguration.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Indication;
using Evvovik.Api.Common.V1.Shell;
using System;
using System.Windows;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class IndicatorControlWrapper : IndicatorControl
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        private readonly DefaultFloatingWindowConfiguration _defaultFloatingWindowConfiguration;
        private readonly string _title;

        public IndicatorControlWrapper(IFenterixCategorizedConfiguration categorizedConfiguration, FrameworkElement view, string title, DefaultFloatingWindowConfiguration defaultFloatingWindowConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            IndicationMode = IndicationMode.IndicatorOnly | IndicationMode.OpenViewOnly;
            OpenedView = view;
            _title = title;
            _defaultFloatingWindowConfiguration = defaultFloatingWindowConfiguration;
            OpenViewHeaderContent = title;
            // Two wrappers around views of the same type therefore get the same Id.
            Id = view.GetType().FullName;
        }

        public override bool RemainVisibleInFullscreenMode
        {
            get
            {
                // Overrides the base so the indicator stays visible in fullscreen mode.
                return true;
            }
        }

        public override string ViewTitle
        {
            get
            {
                return _title;
            }
        }

        public override Uri PreviewUri => null;

        protected override IFenterixCategorizedConfiguration CategorizedConfiguration
        {
            get
            {
                return _categorizedConfiguration;
            }
        }

        protected override DockableViewConfiguration GetDefaultViewConfig()
        {
            // The default layout floats only and is never dockable or active. Its size and its
            // minimum and maximum sizes come from the configuration, and both position values are
            // double.MaxValue. Panel resizing is off, while window resizing follows
            // IsWindowResizeable.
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
