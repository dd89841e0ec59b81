/*
 * Abstract scene model that only passes its configuration on to the base.
 */
namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModelEmpty<TScene> : SceneModel<TScene> where TScene : Scene
    {
        protected SceneModelEmpty(SceneModelConfig<TScene> config) : base(config)
        {
        }
    }
}
