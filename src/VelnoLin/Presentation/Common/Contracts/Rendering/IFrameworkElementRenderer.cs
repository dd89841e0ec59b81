using System;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Rendering.Contracts;

namespace VelnoLin.Presentation.Common.Contracts.Rendering
{
    /// <summary>
    /// A renderer for a WPF <see cref="FrameworkElement"/>
    /// </summary>
    public interface IFrameworkElementRenderer : IRenderer, IDisposable 
    {

        /// <summary>Render the configured <see cref="FrameworkElement"/> to a <see cref="BitmapSource"/></summary>
        /// <param name="limitSize">Maximum size of the element on the image. Element will be scaled down to fit.</param>
        /// <param name="checkVisualtree">The rendering only happens if the FrameworkElement is actively displayed. If checkVisualtree is true, the rendering will silently fail</param>
        BitmapSource Render(Size limitSize, bool checkVisualtree);
    }
}
