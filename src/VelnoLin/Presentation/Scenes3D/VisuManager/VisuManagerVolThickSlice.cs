/*
 * Shows a volume scan as a parallel-projection thick slice in a 2D scene. The constructor puts the
 * scene in the select interaction context and turns on panning. SetVolume swaps the scene's volume
 * model for one of two projection types, and CreateSceneModel builds that model by reflection and
 * links it to the inherited transfer function and filter. SetWindow and OnFiltersUpdated change
 * the transfer function or filters and then re-render the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal sealed class VisuManagerVolThickSlice : VisuManagerVolumeProjection
    {
        #region Fields
        private readonly Scene2DProjectionParallel _scene;
        private readonly SceneModelPanInteractor _sceneModelPanInteractor;
        #endregion

        #region Constructors
        public VisuManagerVolThickSlice(Scene2DProjectionParallel scene)
        {
            _scene = scene;
            _scene.Interaction.Context = new SharedInteractionContext(InteractionContexts.SelectContext);
            _sceneModelPanInteractor = new SceneModelPanInteractor(new SceneModelConfig<Scene2D>(scene));
            _sceneModelPanInteractor.Activate();
        }
        #endregion

        #region Methods
        internal override void SetVolume(VolumeScan volScan)
        {
            // The base override always uses the standard projection model, not the offscreen one.
            SetVolume(volScan, false);
        }

        internal void SetVolume(VolumeScan volScan, bool highPerformance)
        {
            // SingleOrDefault throws if the scene holds more than one such volume model.
            SceneModelBase sceneModelVolume = _scene.SceneModels.SingleOrDefault(sceneModel => sceneModel is SceneModelVolume2DImage<Scene2DProjectionParallel>);
            if (sceneModelVolume != null)
            {
                // The old model is deactivated before removal so it stops working on the scene.
                sceneModelVolume.Deactivate();
                _scene.SceneModels.Remove(sceneModelVolume);
            }

            // A null scan only clears the view, and the scene is then re-rendered without a volume.
            if (volScan == null)
            {
                _scene.RenderScene();
                return;
            }
            // The flag only chooses which model type is created; both use the same scan and
            // transfer function.
            if (highPerformance)
            {
                CreateSceneModel<SceneModelParallelProjectionOffscreen>(volScan);
            }
            else
            {
                CreateSceneModel<SceneModelVolume2DParallelProjection>(volScan);
            }
            _scene.RenderScene();
        }

        internal override void SetWindow(VelnoLin.Business.MediaManagement.Contracts.MediaBase.GrayscaleAdjustment adjustment, bool isInEditMode)
        {
            // Low and high form a window of width WindowWidth around WindowCenter; for example,
            // center 0.5 and width 0.4 give 0.3 and 0.7, so Min is 19660 and Max is 45874 after
            // truncation.
            double low = adjustment.WindowCenter - adjustment.WindowWidth / 2;
            double high = adjustment.WindowCenter + adjustment.WindowWidth / 2;

            // A window reaching below 0 or above 1 would give a product outside the ushort range,
            // so the bounds are clamped to 0..1 first.
            TransferFunction.Min = (ushort)(ushort.MaxValue * Math.Max(0, Math.Min(1, low)));
            TransferFunction.Max = (ushort)(ushort.MaxValue * Math.Max(0, Math.Min(1, high)));
            // In edit mode, values outside the window get their own out-of-range colors; otherwise
            // none are set.
            TransferFunction.OutOfRangeColors = isInEditMode ? new OutOfRangeColors(new ArgbColor(127, 68, 95, 135), new ArgbColor(102, 248, 168, 0)) : null;
            TransferFunction.Update();

            _scene.RenderScene();
        }

        protected override void OnFiltersUpdated()
        {
            base.OnFiltersUpdated();
            // Regenerating the projection image makes the new filters show in the render, not just
            // a redraw of the previous image.
            _scene.ForceProjectionImageGeneration();
            _scene.RenderScene();
        }

        private void CreateSceneModel<T>(VolumeScan volScan) where T : SceneModelVolume2DImage<Scene2DProjectionParallel>
        {
            // The upper bound is reset to full range so a new model does not start with the
            // previous window's Max.
            TransferFunction.Max = ushort.MaxValue;
            TransferFunction.Update();

            SceneModelConfig<Scene2DProjectionParallel> config = new SceneModelConfig<Scene2DProjectionParallel>(_scene);
            // T needs a constructor taking the config, scan and transfer function provider, or
            // CreateInstance throws at runtime.
            var sceneModelVolume = (T)Activator.CreateInstance(typeof(T), config, volScan, TransferFunctionProvider);
            // The filter is set before activation so the model is active only once it has its
            // filter.
            sceneModelVolume.FilterFunction = ApplyFilter;
            sceneModelVolume.Activate();
        }
        #endregion
    }
}
