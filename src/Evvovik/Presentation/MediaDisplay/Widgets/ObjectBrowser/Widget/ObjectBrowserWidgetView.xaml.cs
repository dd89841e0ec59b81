/*
 * Code-behind for the object browser widget's UserControl, binding the view to the view model it
 * receives.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    internal partial class ObjectBrowserWidgetView : UserControl, IWidgetView
    {
        #region constructors

        public ObjectBrowserWidgetView(VelnoLin.Shell.Widgets.Contracts.IWidgetViewModel viewModel)
        {
            ViewModel = viewModel;

            // The DataContext is assigned before InitializeComponent, so bindings in the XAML
            // already find the view model when the markup is loaded.
            DataContext = ViewModel;
            
            InitializeComponent();
        } 

        #endregion

        #region properties

        public VelnoLin.Shell.Widgets.Contracts.IWidgetViewModel ViewModel { get; set; }

        #endregion
    }
}
