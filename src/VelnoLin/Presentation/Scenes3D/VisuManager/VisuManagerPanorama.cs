#region

using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using MediaBase = VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;

#endregion

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    /// <summary>
    /// Manages the visualization of a Panorama.
    /// </summary>
    internal sealed class VisuManagerPanorama : VisuManager2D
    {
        /// <summary>
        /// The scene which shows the volume.
        /// </summary>
        private readonly Scene2DProjectionSplineRoi _scene;

        #region CTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="VisuManagerPanorama"/> class.
        /// </summary>
        /// <param name="scene">
        /// The scene which shows the volume.
        /// </param>
        public VisuManagerPanorama(Scene2DProjectionSplineRoi scene)
        {
            _scene = scene;

            _scene.Interaction.Context = new SharedInteractionContext(InteractionContexts.SelectContext);

            new SceneModelPanInteractor(new SceneModelConfig<Scene2D>(scene)).Activate();
        }

        #endregion CTORS

        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Changes the volume to show.
        /// </summary>
        /// <param name="volScan">
        /// The new volume.
        /// </param>
        /// <param name="highPerformance">
        /// The high performance.
        /// </param>
        public void SetVolume(VolumeScan volScan, bool highPerformance)
        {
            // DATA:
            var oldSM = _scene.SceneModels.SingleOrDefault(sm => sm is SceneModelVolume2DImage<Scene2DProjectionSplineRoi>);

            // Only one volume scene model is kept on the scene; the old one is deactivated before
            // removal so it stops acting on the scene.
            if (oldSM != null)
            {
                oldSM.Deactivate();
                _scene.SceneModels.Remove(oldSM);
            }

            // A null volume leaves the view empty once the old model is gone.
            if (volScan == null)
            {
                _scene.RenderScene();
                return;
            }

            if (highPerformance)
            {
                CreateSceneModel<SceneModelSplineProjectionOffscreen>(volScan);
            }
            else
            {
                CreateSceneModel<SceneModelVolume2DSplineProjection>(volScan);
            }

            // Update the GPU:
            _scene.RenderScene();
        }

        /// <summary>
        /// Sets the color window of the volume to show.
        /// </summary>
        /// <param name="adjustment">
        /// The adjustment.
        /// </param>
        /// <param name="isInEditMode">
        /// if set to <c>true</c> [is in edit mode].
        /// </param>
        internal override void SetWindow(MediaBase.GrayscaleAdjustment adjustment, bool isInEditMode)
        {
            // WindowCenter and WindowWidth are treated as fractions of the full range, e.g. center
            // 0.5 and width 0.2 give min 0.4 and max 0.6.
            var min = adjustment.WindowCenter - adjustment.WindowWidth / 2;
            var max = adjustment.WindowCenter + adjustment.WindowWidth / 2;

            // Scales the fractional bounds to 16-bit intensities, e.g. 0.4 becomes 26214. A bound
            // below 0 or above 1 would not fit a ushort after scaling, so each is clamped first.
            TransferFunction.Min = (ushort)(65535 * System.Math.Max(0, System.Math.Min(1, min)));
            TransferFunction.Max = (ushort)(65535 * System.Math.Max(0, System.Math.Min(1, max)));
            // Out-of-range colours are set only while editing, so values outside the window are
            // marked in colour; outside edit mode they are cleared.
            TransferFunction.OutOfRangeColors = isInEditMode ? new OutOfRangeColors(new ArgbColor(127, 68, 95, 135), new ArgbColor(102, 248, 168, 0)) : null;
            TransferFunction.Update();

            _scene.RenderScene();
        }

        /// <summary>
        /// Called when the filters have been updated.
        /// </summary>
        protected override void OnFiltersUpdated()
        {
            base.OnFiltersUpdated();

            // New filters must regenerate the projection image, not just redraw the existing one.
            _scene.ForceProjectionImageGeneration();
            _scene.RenderScene();
        }

        #endregion PUBLIC FUNCTIONS

        //----------------------------------------------------------------------------------
        #region INTERNAL FUNCTIONS

        /// <summary>
        /// Creates and applies the volume rendering.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the rendering function.
        /// </typeparam>
        /// <param name="volScan">
        /// The volume.
        /// </param>
        private void CreateSceneModel<T>(VolumeScan volScan) where T : SceneModelVolume2DImage<Scene2DProjectionSplineRoi>
        {
            // Color mapping:
            TransferFunction.Max = ushort.MaxValue;
            // Resets the upper bound to the full range before the new model reads the transfer
            // function.
            TransferFunction.Update();

            var config = new SceneModelConfig<Scene2DProjectionSplineRoi>(_scene);
            // Activator.CreateInstance resolves the constructor by these three argument types at
            // run time, so each T must declare a public (config, volume, transfer function
            // provider) constructor or this throws.
            var sm = (T)System.Activator.CreateInstance(typeof(T), config, volScan, TransferFunctionProvider);

            sm.FilterFunction = ApplyFilter;
            sm.Activate();
        }

        #endregion INTERNAL FUNCTIONS
    }
}
