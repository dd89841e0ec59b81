/*
 * Code-behind for the balloon indicator view. It keeps the configuration passed to its constructor
 * and hands it to its base class through CategorizedConfiguration, and it exposes its DataContext
 * as the view model. It stays visible in fullscreen mode and offers no preview.
 */
using System;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Indication;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    /// <summary>
    /// Interaction logic for BalloonIndicatorView.xaml
    /// </summary>
    public partial class BalloonIndicatorView : IBalloonIndicatorView
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        public BalloonIndicatorView(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            InitializeComponent();
        }

        public IBalloonIndicatorViewModel ViewModel
        {
            // Returns null when the DataContext is not an IBalloonIndicatorViewModel.
            get { return DataContext as IBalloonIndicatorViewModel; }
            set { DataContext = value; }
        }

        public override bool RemainVisibleInFullscreenMode { get { return true; } }

        /// <summary>
        /// The type's full name, namespace included.
        /// </summary>
        public override string ViewTitle { get { return GetType().ToString(); } }

        public override Uri PreviewUri { get { return null; } }

        protected override IFenterixCategorizedConfiguration CategorizedConfiguration { get { return _categorizedConfiguration; } }
    }
}
