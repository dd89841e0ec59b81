/*
 * Code-behind for a XAML-defined mirror control; the constructor only loads its markup through
 * InitializeComponent, with no further logic.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// Interaction logic for ImagePresenterMirrorControl.xaml
    /// </summary>
    public partial class ImagePresenterMirrorControl
    {
        public ImagePresenterMirrorControl()
        {
            InitializeComponent();
        }
    }
}
