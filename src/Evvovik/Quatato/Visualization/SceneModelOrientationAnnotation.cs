/*
 * Scene model with no renderers or interactors: activating it adds nothing to the scene.
 */
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelOrientationAnnotation : SceneModel<Scene>
    {
        public SceneModelOrientationAnnotation(SceneModelConfig<Scene> config) : base(config)
        {
        }

        protected override void OnActivate()
        {
        }
    }
}
