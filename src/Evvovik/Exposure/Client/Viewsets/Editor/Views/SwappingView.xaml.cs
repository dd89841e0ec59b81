using System.Windows.Controls;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// The modal view in which the images of a viewset's boxes are swapped by dragging, then applied or cancelled.
    /// </summary>
    public partial class SwappingView : UserControl
    {
        public SwappingView(SwappingViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
