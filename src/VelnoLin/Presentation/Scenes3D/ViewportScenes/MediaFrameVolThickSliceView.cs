/*
 * Hosts a thick-slice viewport that renders a volume with a parallel projection. The first
 * non-null view model builds the scene, and HighPerformance picks a GPU or CPU visu manager at
 * that moment. The new visu manager takes the view's current brightness, contrast and gamma. Model
 * property changes update IsVolumeLoading, and a cancellation request from the concrete model
 * stops the volume scene model's asynchronous rendering. Rendering completion reaches the base
 * class only once the image calculation has finished. Dispose releases the scene, resets the
 * DirectX device configuration and shuts down the SceneView.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.Scenes;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Tools;
using Evvovik.Quatato.UI;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.DX;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    public class MediaFrameVolThickSliceView : MediaFrameViewVolSliceProjection
    {
        /// <summary>
        /// Only read when the scene is first built, so changing it later does not swap the visu
        /// manager, though OnModelPropertyChanged still uses the current value.
        /// </summary>
        public static readonly DependencyProperty HighPerformanceProperty = DependencyProperty.Register(
            "HighPerformance", typeof (bool), typeof (MediaFrameVolThickSliceView), new PropertyMetadata(default(bool)));

        public bool HighPerformance
        {
            get { return (bool) GetValue(HighPerformanceProperty); }
            set { SetValue(HighPerformanceProperty, value); }
        }


        #region Fields

        private VisuManagerVolumeProjection _visuManager;

        private Scene2DSlice _scene;

        private bool _disposed;

        #endregion

        public MediaFrameVolThickSliceView()
        {
            // Set before the design-mode check, so the get-only factory is never null, even in the
            // designer.
            AnnotationQuatatoAdapterFactory = new EmptyAnnotationFactory();

            if (DesignTime.IsInDesignMode)
                return;

            Initialize();
        }


        internal override VisuManagerVolumeProjection VisuManagerVolumeProjection => _visuManager;
        protected override IAnnotationAdapterFactory AnnotationQuatatoAdapterFactory { get; }
        protected override Scene Scene => _scene;

        private void Initialize()
        {
            SceneViewObj = new SceneView();
        }


        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            base.OnDataContextChanged(sender, dependencyPropertyChangedEventArgs);

            if (ViewModel == null)
                return;

            // The scene is built once; later view models neither rebuild it nor get event handlers
            // attached.
            if (_scene != null)
                return;

            var sceneOrtho = new FenterixSceneProjectionParallel((IMediaFrameVolThickSliceModel)((IViewModel<IMediaFrameModel>)ViewModel).Model);
            sceneOrtho.RenderDevice = SceneViewObj;
            _scene = sceneOrtho;

            if (HighPerformance)
            {
                _visuManager = new VisuManagerThickSliceProjectionGpu(_scene);
            }
            else
            {
                _visuManager = new VisuManagerThickSliceProjection(_scene);
            }

            // The visu manager did not exist when these view properties were set, so their current
            // values are copied in here.
            _visuManager.Brightness = Brightness;
            _visuManager.Contrast = Contrast;
            _visuManager.Gamma = Gamma;

            ((IViewModel<IMediaFrameModel>)ViewModel).Model.PropertyChanged += OnModelPropertyChanged;

            // Only the concrete MediaFrameVolThickSliceModel raises cancellation requests; other
            // implementations of the interface get just the PropertyChanged handler.
            if (!(((IViewModel<IMediaFrameModel>)ViewModel).Model is MediaFrameVolThickSliceModel model))
                return;

            model.AsynchronousRenderingCancellationRequestedEvent += OnAsynchronousRenderingCancellationRequestedEvent;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any model property change sets loading to true when HighPerformance is false, and to
            // false when it is true.
            IsVolumeLoading = !HighPerformance;
        }

        private void OnAsynchronousRenderingCancellationRequestedEvent(object sender)
        {
            // SingleOrDefault returns null when no such scene model exists, so nothing is
            // cancelled; it throws if there are two or more.
            var modelVol = _scene.SceneModels.OfType<SceneModelVolume2DParallelProjection>().SingleOrDefault();
            modelVol?.CancelAsynchronousRendering();
        }

        protected override void OnFinishedRendering(System.TimeSpan logicalTime)
        {
            var modelVol = _scene.SceneModels.OfType<SceneModelVolume2DParallelProjection>().SingleOrDefault();

            // Null or unfinished scene models fail this pattern, so the base class is not told
            // about frames rendered before the image calculation completes.
            if (modelVol is {ImageCalculationCompleted: true})
            {
                 base.OnFinishedRendering(logicalTime);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing after the first.
            if (_disposed)
                return;
            if (disposing)
            {
                _scene?.Dispose();
                RenderEngineDX.D3DConfig?.ResetDevice();
                SceneViewObj?.Shutdown();
                Logger.Info("Dispose MediaFrameVolThickSliceView");
            }

            // The flag is set even when disposing is false, before the base class releases its own
            // resources.
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
