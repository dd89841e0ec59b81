/*
 * Scene model whose activation adds a single panning interactor for its 2D scene, at the priority
 * registered for this type.
 */
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelPanInteractor : SceneModel<Scene2D>
    {
        public SceneModelPanInteractor(SceneModelConfig<Scene2D> config) : base(config)
        {
        }

        protected override void OnActivate()
        {
            AddInteractor(new InteractorPanning(Priorities.Interactors[GetType()], Scene));
        }
    }
}
