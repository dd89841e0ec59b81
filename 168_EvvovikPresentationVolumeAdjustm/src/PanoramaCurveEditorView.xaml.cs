using System.Windows.Controls;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// The panorama curve step of the volume adjustment: the curve presets, the curve's rotation, and the axial and
    /// panorama frames; its data context is the screen's <see cref="PanoramaCurveEditorViewModel"/>.
    /// </summary>
    public partial class PanoramaCurveEditorView : UserControl
    {
        public PanoramaCurveEditorView()
        {
            InitializeComponent();
        }
    }
}
