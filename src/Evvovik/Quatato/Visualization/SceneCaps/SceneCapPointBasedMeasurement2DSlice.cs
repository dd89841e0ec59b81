/*
 * Scene cap that turns a PointBasedMeasurement into its 2D-slice scene model. It wraps the scene
 * in a new SceneModelConfig and passes the default Point3D, (0, 0, 0), as the last argument.
 */
using Evvovik.Quatato.Domain.Measurement;

namespace Evvovik.Quatato.Visualization.SceneCaps
{
    public sealed class SceneCapPointBasedMeasurement2DSlice
        : SceneCap<Scene2D, PointBasedMeasurement, SceneModelPointBasedMeasurement2DSlice>
    {
        protected override SceneModelPointBasedMeasurement2DSlice OnCreateSceneModel(Scene2D scene,
            PointBasedMeasurement data)
        {
            return new SceneModelPointBasedMeasurement2DSlice(new SceneModelConfig<Scene2D>(scene), data,
                default(System.Windows.Media.Media3D.Point3D));
        }
    }
}
