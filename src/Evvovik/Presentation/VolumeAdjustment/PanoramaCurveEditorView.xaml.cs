using System.Windows.Controls;
using Evvovik.Presentation.VolumeAdjustment.Contracts;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// The panorama curve step of the volume adjustment: the curve presets, the curve's rotator, and the axial and
    /// panorama frames; its data context is the screen's <see cref="PanoramaCurveEditorViewModel"/>, which the rotator
    /// takes as its view model.
    /// </summary>
    public partial class PanoramaCurveEditorView : UserControl
    {
        public PanoramaCurveEditorView()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) => Rotator.ViewModel = args.NewValue as IPanoramaCurveEditorViewModel;
        }
    }
}
