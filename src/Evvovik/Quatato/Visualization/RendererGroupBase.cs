/*
 * Adds a typed scene reference to RendererGroupBase; it stores the same scene the base constructor
 * receives and exposes it as MyScene.
 */
using Evvovik.Quatato.Visualization.Rendering;

namespace Evvovik.Quatato.Visualization
{
  public abstract class RendererGroupBase<TScene> : RendererGroupBase, ISceneType<TScene> where TScene : Scene
  {
    protected internal readonly TScene m_Scene;
    public TScene MyScene { get { return m_Scene; } }

    public RendererGroupBase(PriorityInfo priority, TScene scene) : base(priority, scene)
    {
      m_Scene = scene;
    }
  }
}
