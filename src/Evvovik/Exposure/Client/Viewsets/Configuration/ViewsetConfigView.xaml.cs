using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Viewsets.Configuration
{
    public partial class ViewsetConfigView : UserControl
    {
        public ViewsetConfigView(ViewsetConfigViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
