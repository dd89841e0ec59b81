/*
 * Declares an offscreen renderer that draws a media frame model into a bitmap no larger than a
 * size limit and reports the DPI it used.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    /// <summary>
    /// This is an offscreen renderer.
    /// </summary>
    public interface IMediaFrameModelRenderer : IRenderer
    {
        /// <summary>
        /// The DPI request is nullable, so a caller may leave it open; actualDPI returns the
        /// resolution the bitmap was drawn at.
        /// </summary>
        BitmapSource Render(Size sizeLimit, VisualScaling overlayScaling, double? desiredDPI, out double actualDPI);
    }
}
