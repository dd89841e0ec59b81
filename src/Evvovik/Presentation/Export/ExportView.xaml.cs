/*
 * Hosts the export overview view: the injected ExportViewModel becomes its binding source, and the
 * view reports one fixed settings category through IPreferredSettings.
 */
using VelnoLin.Shell.Contracts.Settings;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    ///     Interaction logic for ExportView.xaml
    /// </summary>
    public partial class ExportView : IPreferredSettings
    {
        private readonly ExportViewModel _viewModel;

        public ExportView(ExportViewModel viewModel)
        {
            _viewModel = viewModel;
            // DataContext is assigned before InitializeComponent, so the XAML's bindings find the
            // view model as soon as they are created.
            DataContext = _viewModel;
            InitializeComponent();
        }

		public ExportViewModel ViewModel {
			get { return _viewModel; }
		}

		public string PreferredCategory()
		{
			return "UiWorkspaceSelect_Output";
		}
    }
}
