/*
 * Accepts IRendererFactory instances for a render service to use.
 */
namespace VelnoLin.Tools.Extensions.Rendering
{
    using VelnoLin.Tools.Extensions.Rendering.Contracts;

    public interface IRenderServiceRegistrar
    {
        void RegisterRendererFactory(IRendererFactory factory);
    }
}
