/*
 * A dockable view for the e-mail export options. Its view model is kept as the WPF DataContext,
 * and it hands the injected categorized configuration to its base class. It stays hidden in
 * fullscreen mode and offers no preview.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using Evvovik.Presentation.Export.EMailExport.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    /// <summary>
    /// Interaction logic for EMailExportOptionsView.xaml
    /// </summary>
    [ViewSortHint("10")]
    public partial class EMailExportOptionsView : DockAbleView, IEMailExportOptionsView
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        public EMailExportOptionsView(IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            InitializeComponent();
            _categorizedConfiguration = categorizedConfiguration;
        }

        public IEMailExportOptionsViewModel ViewModel
        {
            // Returns null when the DataContext is unset or is of a different type.
            get { return DataContext as IEMailExportOptionsViewModel; }
            set { DataContext = value; }
        }

        public override bool RemainVisibleInFullscreenMode
        {
            // The view is hidden rather than kept visible while the shell is in fullscreen mode.
            get { return false; }
        }

        public override string ViewTitle
        {
            get { return Evvovik.Export.Resources.Properties.Resources.EMailExportOptionsViewTitle; }
        }

        public override Uri PreviewUri
        {
            // Null means this view has no preview.
            get { return null; }
        }

        /// <summary>
        /// Gives the base class the configuration instance that was passed to the constructor.
        /// </summary>
        protected override IFenterixCategorizedConfiguration CategorizedConfiguration
        {
            get { return _categorizedConfiguration; }
        }
    }
}
