/*
 * Code-behind for a tray indicator view whose XAML is loaded by InitializeComponent. It gives the
 * IndicatorControl base the injected categorized configuration and stays visible in fullscreen
 * mode. It has no preview URI and exposes its view model as a typed wrapper over DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Indication;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    /// <summary>
    /// Interaction logic for WindowIndicatorView.xaml
    /// </summary>
    public partial class WindowIndicatorView : IndicatorControl, IWindowIndicatorView
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;
        public WindowIndicatorView(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            // The configuration is stored before InitializeComponent, so CategorizedConfiguration
            // already returns it while the XAML loads.
            _categorizedConfiguration = categorizedConfiguration;
            InitializeComponent();
        }

        public override bool RemainVisibleInFullscreenMode { get { return true; } }

        /// <summary>
        /// Returns the full name of the runtime type, which for this class is
        /// Evvovik.Sidexis.Presentation.Common.Traybar.WindowIndicatorView.
        /// </summary>
        public override string ViewTitle { get { return GetType().ToString(); } }

        public override Uri PreviewUri { get { return null; } }

        public IWindowIndicatorViewModel ViewModel
        {
            // Returns null when DataContext holds anything other than an
            // IWindowIndicatorViewModel.
            get { return DataContext as IWindowIndicatorViewModel; }
            set { DataContext = value; }
        }
        protected override IFenterixCategorizedConfiguration CategorizedConfiguration { get { return _categorizedConfiguration; } }
    }
}
