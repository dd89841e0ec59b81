/*
 * Scene model that, on activation, adds a jumpable interactor to its spline-ROI projection scene.
 * The interactor's priority is looked up by the model's runtime type.
 */
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization.SceneModels
{
    public class SceneModelFocusPointPanoramaJumper : SceneModel<Scene2DProjectionSplineRoi>
    {
        public SceneModelFocusPointPanoramaJumper(SceneModelConfig<Scene2DProjectionSplineRoi> config)
            : base(config)
        { }

        protected override void OnActivate()
        {
            AddInteractor(new InteractorJumpable(Priorities.Interactors[GetType()], Scene));
        }
    }
}
