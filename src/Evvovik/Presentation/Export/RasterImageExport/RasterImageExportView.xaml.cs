/*
 * Code-behind for the raster export view. It binds to its view model and names as its preferred
 * category the identifier under which the output settings section is created.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Presentation.Export.RasterImageExport
{
	/// <summary>
	///     Interaction logic for RasterImageExportView.xaml
	/// </summary>
	public partial class RasterImageExportView : UserControl, IPreferredSettings
	{
		public RasterImageExportView(RasterImageExportViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}

		#region FenterixViewSettings

		public string PreferredCategory()
		{
			return "UiWorkspaceSelect_Output";
		}

		#endregion
	}
}
