/*
 * Hosts the open-media widget's XAML and uses the injected view model both as its widget view
 * model and as its binding source.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
    /// <summary>
    /// Interaction logic for OpenMediaWidgetView.xaml
    /// </summary>
    public partial class OpenMediaWidgetView : UserControl, IWidgetView
    {
        public OpenMediaWidgetView(OpenMediaWidgetViewModel viewModel)
        {
            ViewModel = viewModel;
            // Set before InitializeComponent so that the XAML bindings resolve against the view
            // model as soon as they are created.
            DataContext = ViewModel;
            InitializeComponent();
        }

        #region IWidgetView Members

        public IWidgetViewModel ViewModel { get; set; }

        #endregion
    }
}
