/*
 * Code-behind for the dockable raster export options view. It binds to its options view model and
 * takes its title from resources. It hands the categorized configuration injected through its
 * constructor to the base class via the CategorizedConfiguration override.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using RI = Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    /// <summary>
    ///     Interaction logic for RasterImageExportOptionsView.xaml
    /// </summary>
    [ViewSortHint("10")]
    public partial class RasterImageExportOptionsView : DockAbleView
    {
        private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

        public RasterImageExportOptionsView(RasterImageExportOptionsViewModel viewModel, IFenterixCategorizedConfiguration categorizedConfiguration)
        {
            DataContext = viewModel;
            InitializeComponent();
            // The configuration is only stored here; the base class reads it through the
            // CategorizedConfiguration override.
            _categorizedConfiguration = categorizedConfiguration;
        }

        #region implementation of IView

        public override String ViewTitle => RI.Resources.RasterImageExportOptionsViewTitle;

        protected override IFenterixCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        #endregion
    }
}
