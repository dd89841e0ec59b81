/*
 * Code-behind for the raster export configuration view; the data context is set before
 * InitializeComponent, so bindings resolve against the view model immediately.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evvovik.Presentation.Export.RasterImageExport
{
	/// <summary>
	///     Interaction logic for RasterImageExportConfigView.xaml
	/// </summary>
	public partial class RasterImageExportConfigView : UserControl
	{
		public RasterImageExportConfigView(RasterImageExportConfigViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
