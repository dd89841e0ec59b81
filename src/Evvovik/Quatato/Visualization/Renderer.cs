/*
 * Gives a renderer typed access to its scene: the constructor keeps the TScene that it also hands
 * to the base renderer.
 */
namespace Evvovik.Quatato.Visualization
{
  public abstract class Renderer<TScene> : Renderer
	  where TScene : Scene
  {
	protected Renderer(PriorityInfo priority, TScene scene)
		: base(priority, scene)
	{
	  m_Scene = scene;
	}

	public TScene MyScene
	{
	  get { return m_Scene; }
	}

	private readonly TScene m_Scene;
  }
}
