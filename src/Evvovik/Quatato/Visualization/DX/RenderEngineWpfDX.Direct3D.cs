using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.DX
{
    // The Direct3D half of RenderEngineWpfDX. Direct3D is not part of this build (see D3DConfig.Direct3D.cs):
    // there is no back buffer surface to hand to the D3DImage, so the device's image shows a blank bitmap of the
    // back buffer's size in its place (a blank placeholder for the picture) whenever that size changes.

    public partial class RenderEngineWpfDX
    {
        private void D3DImageInvalidate()
        {
            Image image = ((Evvovik.Quatato.UI.RenderDeviceWpfDX)Device).Image;
            Dimension size = Device.FramebufferDimension;
            BitmapSource shown = image.Source as BitmapSource;
            if (shown == null || shown.PixelWidth != size.X || shown.PixelHeight != size.Y)
                image.Source = new WriteableBitmap(size.X, size.Y, 96, 96, PixelFormats.Bgr32, null);
        }
    }
}
