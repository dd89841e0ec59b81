/*
 * Code-behind for the export plugin settings page; the view model becomes the data context before
 * InitializeComponent, so XAML bindings resolve against it from the start.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
	/// <summary>
	///     Interaction logic for ExportPluginSettingsView.xaml
	/// </summary>
	public partial class ExportPluginSettingsView : UserControl
	{
		public ExportPluginSettingsView(ExportPluginSettingsViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
		}
	}
}
