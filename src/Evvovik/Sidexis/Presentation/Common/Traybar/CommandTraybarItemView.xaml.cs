using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Indication;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    /// <summary>
    /// Interaction logic for CommandTraybarItemView.xaml
    /// </summary>
    public partial class CommandTraybarItemView : ICommandTraybarItemView
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        /// <summary>
        /// Takes only the configuration that the indicator stores its layout in; the content comes entirely from
        /// the view model set as DataContext.
        /// </summary>
        public CommandTraybarItemView(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            InitializeComponent();
        }

        public override bool RemainVisibleInFullscreenMode { get { return true; } }

        public override string ViewTitle { get { return GetType().ToString(); } }

        public override Uri PreviewUri { get { return null; } }

        protected override IFenterixCategorizedConfiguration CategorizedConfiguration { get { return _categorizedConfiguration; } }

        public ICommandTraybarItemViewModel ViewModel
        {
            get { return DataContext as ICommandTraybarItemViewModel; }
            set { DataContext = value; }
        }
    }
}
