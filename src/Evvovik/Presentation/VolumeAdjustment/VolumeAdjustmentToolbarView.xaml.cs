using System.Windows.Controls;
using Evvovik.Presentation.VolumeAdjustment.Contracts.ToolBar;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Interaction logic for VolumeAdjustmentToolbarView.xaml
    /// </summary>
    public partial class VolumeAdjustmentToolbarView : UserControl, IVolumeAdjustmentToolbarView
    {
        public VolumeAdjustmentToolbarView()
        {
            InitializeComponent();
        }

        public IVolumeAdjustmentToolbarViewModel ViewModel
        {
            get { return DataContext as IVolumeAdjustmentToolbarViewModel; }
            set { DataContext = value; }
        }
    }
}
