/*
 * User control whose ViewModel property reads and writes its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.Reporting.Widgets
{
	public partial class PrinterSelectionWidgetView : UserControl, IWidgetView
	{
		public PrinterSelectionWidgetView()
		{
			InitializeComponent();
		}

		public IWidgetViewModel ViewModel
		{
			// The cast throws if DataContext holds something that is not an IWidgetViewModel.
			get { return (IWidgetViewModel)DataContext; }
			set { DataContext = value; }
		}
	}
}
