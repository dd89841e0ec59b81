/*
 * Produces a BitmapSource within a size limit; renderers are IDisposable, so callers dispose them.
 */
namespace VelnoLin.Tools.Extensions.Rendering.Contracts
{
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public interface IRenderer : IDisposable
    {
        BitmapSource Render(Size limitSize);
    }
}
