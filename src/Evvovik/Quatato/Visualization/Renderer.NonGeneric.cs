/*
 * Abstract renderer whose protected constructor only passes priority and scene to RendererBase.
 */
namespace Evvovik.Quatato.Visualization
{

    public abstract class Renderer : RendererBase
    {
        protected Renderer(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {

        }
    }

}
