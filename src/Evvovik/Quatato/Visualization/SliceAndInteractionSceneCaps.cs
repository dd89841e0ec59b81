/*
 * Holds scene caps that each create one scene model for a scene by overriding OnCreateSceneModel.
 * Each override wraps the scene in a SceneModelConfig of the matching scene type. Any data the cap
 * receives is passed on to the scene model: as one object, as a Tuple split into its items, or as
 * two separate arguments. The generic arguments of each base SceneCap fix which scene type, data
 * and model type go together.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Domain.Measurement;
    using Evvovik.Quatato.Utilities;

    /// <summary>
    /// The class is not sealed, so a derived cap can replace the pan interactor it creates.
    /// </summary>
    public class SceneCapPanning : SceneCap<Scene2D, SceneModelPanInteractor>
    {
        protected override SceneModelPanInteractor OnCreateSceneModel(Scene2D scene)
        {
            return new SceneModelPanInteractor(new SceneModelConfig<Scene2D>(scene));
        }
    }

    public sealed class SceneCapSceneRadius : SceneCap<Scene2D, SceneModelSceneRadius>
    {
        protected override SceneModelSceneRadius OnCreateSceneModel(Scene2D scene)
        {
            return new SceneModelSceneRadius(new SceneModelConfig<Scene2D>(scene));
        }
    }

    public sealed class SceneCapBasic3D : SceneCap<Scene3D, SceneModelBasic3DInteractors>
    {
        protected override SceneModelBasic3DInteractors OnCreateSceneModel(Scene3D scene)
        {
            return new SceneModelBasic3DInteractors(new SceneModelConfig<Scene3D>(scene));
        }
    }

    /// <summary>
    /// The measurement is passed straight to the 3D scene model.
    /// </summary>
    public class SceneCapPointBasedMeasurement3D : SceneCap<Scene3D, PointBasedMeasurement, SceneModelPointBasedMeasurement3D>
    {
        protected override SceneModelPointBasedMeasurement3D OnCreateSceneModel(Scene3D scene, PointBasedMeasurement data)
        {
            return new SceneModelPointBasedMeasurement3D(new SceneModelConfig<Scene3D>(scene), data);
        }
    }

    public sealed class SceneCapProjection2DSpline : SceneCap<Scene2DProjectionSplineRoi, Tuple<VolumeScan, ITransferFuncLutProvider<uint>>, SceneModelVolume2DSplineProjection>
    {
        protected override SceneModelVolume2DSplineProjection OnCreateSceneModel(Scene2DProjectionSplineRoi scene, Tuple<VolumeScan, ITransferFuncLutProvider<uint>> data)
        {
            // Item1 must be the volume and Item2 the lookup table provider, because that is the
            // order the scene model takes them in.
            return new SceneModelVolume2DSplineProjection(new SceneModelConfig<Scene2DProjectionSplineRoi>(scene), data.Item1, data.Item2);
        }
    }

    public sealed class SceneCapProjection2DParallel : SceneCap<Scene2DProjectionParallel, Tuple<VolumeScan, ITransferFuncLutProvider<uint>>, SceneModelVolume2DParallelProjection>
    {
        protected override SceneModelVolume2DParallelProjection OnCreateSceneModel(Scene2DProjectionParallel scene, Tuple<VolumeScan, ITransferFuncLutProvider<uint>> data)
        {
            return new SceneModelVolume2DParallelProjection(new SceneModelConfig<Scene2DProjectionParallel>(scene), data.Item1, data.Item2);
        }
    }

    /// <summary>
    /// This cap works on the base Scene type, so it fits any scene.
    /// </summary>
    public sealed class SceneCapSelection : SceneCap<Scene, SceneModelSelection>
    {
        protected override SceneModelSelection OnCreateSceneModel(Scene scene)
        {
            return new SceneModelSelection(new SceneModelConfig<Scene>(scene));
        }
    }

    /// <summary>
    /// The model is built from a plain SceneModelConfig, not from SceneModelFocusPointConfig.
    /// </summary>
    public sealed class SceneCapSliceNavigation : SceneCap<Scene2DSlice, SceneModelFocusPoint2DSlice>
    {
        protected override SceneModelFocusPoint2DSlice OnCreateSceneModel(Scene2DSlice scene)
        {
            return new SceneModelFocusPoint2DSlice(new SceneModelConfig<Scene2DSlice>(scene));
        }
    }

    public sealed class SceneCapVolumeSlice : SceneCap<Scene2D, VolumeScan, ITransferFuncLutProvider<uint>, SceneModelVolume2DSlice>
    {
        /// <summary>
        /// The volume and the lookup table provider arrive as separate arguments and are passed on
        /// in that order.
        /// </summary>
        protected override SceneModelVolume2DSlice OnCreateSceneModel(Scene2D scene, VolumeScan data1, ITransferFuncLutProvider<uint> data2)
        {
            return new SceneModelVolume2DSlice(new SceneModelConfig<Scene2D>(scene), data1, data2);
        }
    }
}
