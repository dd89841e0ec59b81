/*
 * Thin-slice view that also activates a focus-point model on the scene and takes its
 * slice-averaging setting from configuration.
 */
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal class VisuManagerThinSliceProjection
        : VisuManagerSliceProjectionBase<SceneModelVolume2DSlice, Scene2D>
    {
        public VisuManagerThinSliceProjection(Scene2DSlice scene)
            : base(scene)
        {
            new SceneModelFocusPoint2DSlice(new SceneModelConfig<Scene2DSlice>(scene)).Activate();
        }

        internal override void ConfigureSceneModel(SceneModelVolume2DSlice sceneModel)
        {
            base.ConfigureSceneModel(sceneModel);
            // When OptimizeSlices is set, the slice model averages three slices.
            sceneModel.AverageThreeSlices = PresentationConfiguration.OptimizeSlices;
        }
    }
}
