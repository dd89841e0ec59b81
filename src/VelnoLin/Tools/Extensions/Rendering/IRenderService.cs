/*
 * Combines renderer-factory registration with renderer lookup by object and rendering an object to
 * a BitmapSource at a desired size.
 */
namespace VelnoLin.Tools.Extensions.Rendering
{
    using System.Windows;
    using System.Windows.Media.Imaging;
    using VelnoLin.Tools.Extensions.Rendering.Contracts;

    #pragma warning disable CA1716
    public interface IRenderService : IRenderServiceRegistrar
    {
        bool CanRender(object item);

        IRenderer TryGetRenderer(object item);

        T TryGetRenderer<T>(object item) where T : class, IRenderer;

        BitmapSource Render(object item, Size desiredSize);
    }
}
