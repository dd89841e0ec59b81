/*
 * Shows one volume in a 2D slice scene through a single scene model of type TSceneModel. SetVolume
 * replaces that model and resets the ramp's upper bound. SetWindow maps a normalised window onto
 * gray values up to MaxGrayValue. Filter updates force the projection image to be regenerated.
 * Every change ends with a render of the scene.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

using System;
using System.Linq;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal abstract class VisuManagerSliceProjectionBase<TSceneModel, TScene>
        : VisuManagerVolumeProjection
        where TScene : Scene2D
        where TSceneModel : SceneModelVolume2DImage<TScene>
    {
        private readonly Scene2DSlice _scene;

        /// <summary>
        /// The select interaction context and the pan interactor are set up once per scene, before
        /// any volume is loaded.
        /// </summary>
        protected VisuManagerSliceProjectionBase(Scene2DSlice scene)
        {
            _scene = scene;

            _scene.Interaction.Context = new SharedInteractionContext(InteractionContexts.SelectContext);
            new SceneModelPanInteractor(new SceneModelConfig<Scene2D>(scene)).Activate();
        }

        /// <summary>
        /// Single throws when the scene holds no TSceneModel, or more than one. So this base
        /// version is only valid once a volume is loaded. Subclasses can override it with a fixed
        /// value.
        /// </summary>
        internal virtual int MaxGrayValue => _scene.SceneModels.OfType<TSceneModel>().Single().Volume.DataProperties.MaxGrayValue;

        internal override void SetVolume(VolumeScan volScan)
        {
            // The previous model is deactivated and removed first, so that at most one TSceneModel
            // stays in the scene.
            var sceneModel = _scene.SceneModels.OfType<TSceneModel>().SingleOrDefault();

            if (sceneModel is not null)
            {
                sceneModel.Deactivate();
                _scene.SceneModels.Remove(sceneModel);
            }

            // A null scan leaves the scene empty and re-renders it.
            if (volScan is null)
            {
                _scene.RenderScene();
                return;
            }

            // The cast throws InvalidCastException unless the scene passed to the constructor is
            // also a TScene at runtime.
            var config = new SceneModelConfig<TScene>((TScene)(Scene2D)_scene);
            // TSceneModel needs a public constructor that takes (config, volume, transfer-function
            // provider) in that order.
            var newSceneModel = (TSceneModel)Activator.CreateInstance(typeof(TSceneModel), config, volScan, TransferFunctionProvider);

            newSceneModel.FilterFunction = ApplyFilter;
            ConfigureSceneModel(newSceneModel);
            newSceneModel.Activate();

            // Only Max is reset to the full gray range here; Min keeps its earlier value.
            TransferFunction.Max = (ushort)MaxGrayValue;
            TransferFunction.Update();
            _scene.RenderScene();
        }

        internal virtual void ConfigureSceneModel(TSceneModel sceneModel)
        {
        }

        internal override void SetWindow(GrayscaleAdjustment adjustment, bool isInEditMode)
        {
            // Example: a centre of 0.5 and a width of 0.4 give min 0.3 and max 0.7. With
            // MaxGrayValue 4095, the truncating casts give Min 1228 and Max 2866.
            var min = adjustment.WindowCenter - adjustment.WindowWidth / 2.0;
            var max = adjustment.WindowCenter + adjustment.WindowWidth / 2.0;

            // Bounds are clamped to 0..1 first, since a bound outside would wrap in the ushort cast.
            TransferFunction.Min = (ushort)(Math.Max(0, Math.Min(1, min)) * MaxGrayValue);
            TransferFunction.Max = (ushort)(Math.Max(0, Math.Min(1, max)) * MaxGrayValue);
            // In edit mode, values outside the window are drawn in two highlight colours. Null
            // turns that highlighting off.
            TransferFunction.OutOfRangeColors = isInEditMode
                ? new OutOfRangeColors(new ArgbColor(127, 68, 95, 135), new ArgbColor(102, 248, 168, 0))
                : null;

            TransferFunction.Update();
            _scene.RenderScene();
        }

        protected override void OnFiltersUpdated()
        {
            base.OnFiltersUpdated();
            // The projection image is rebuilt before rendering, so the new filters are applied to
            // it.
            _scene.ForceProjectionImageGeneration();
            _scene.RenderScene();
        }
    }
}
