/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace VelnoLin.Presentation.Scenes3D.Rendering
{
    /// <summary>
    /// Interaction logic for MediaFrameContentControl.xaml
    /// </summary>
    public partial class MediaFrameContentControl : UserControl
    {
        public MediaFrameContentControl()
        {
            InitializeComponent();
        }
    }
}
