/*
 * CanHandle tells whether this factory accepts a context; CreateRenderer and GetRendererType then
 * serve that context.
 */
namespace VelnoLin.Tools.Extensions.Rendering.Contracts
{
    public interface IRendererFactory
    {
        bool CanHandle(object context);

        IRenderer CreateRenderer(object context);

        System.Type GetRendererType(object context);
    }
}
