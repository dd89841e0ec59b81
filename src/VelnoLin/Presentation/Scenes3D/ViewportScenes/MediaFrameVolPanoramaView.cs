/*
 * Shows a panoramic projection of a volume along a spline region of interest and keeps a 2D canvas
 * focus point in step with a 3D ROI position on the model. The first non-null ViewModel builds the
 * scene, the annotation factory and the visualization manager. Volume changes load the volume and
 * set the scene extent. ROI focus-point changes rerender, and each finished render maps the ROI
 * position back to the canvas. Canvas focus-point changes are converted to an ROI position and
 * pushed to the model. Two flags stop these conversions from feeding back into each other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.UI;
using Evvovik.Quatato.Visualization;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.Contracts;
using IViewportScenes = VelnoLin.Presentation.Scenes3D.Contracts.IViewportScenes;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Presentation.Scenes3D.DataTypesA10;
using VelnoLin.Presentation.Scenes3D.Scenes;
using VelnoLin.Presentation.Scenes3D.ViewportScenes.Base;
using VelnoLin.Presentation.Scenes3D.VisuManager;
using VelnoLin.Tools;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    public class MediaFrameVolPanoramaView :
        MediaFrameViewVolProjection, IViewportScenes.IMediaFrameVolPanoramaView
    {
        #region <<< Dependency Properties >>>

        /// <summary>
        /// Defaults to false. The value is passed to SetVolume, and when true it stops an ROI
        /// change from setting IsVolumeLoading.
        /// </summary>
        public static readonly DependencyProperty HighPerformanceProperty =
            DependencyProperty.Register("HighPerformance", typeof (bool), typeof (MediaFrameVolPanoramaView),
                                        new PropertyMetadata(false));

        #endregion <<< Dependency Properties >>>

        #region <<< Member Variables >>>

        /// <summary>
        /// Set when a canvas focus point came from outside and was pushed to the model. The next
        /// finished render clears it and skips the reverse conversion, so the point just set is not
        /// overwritten by a round trip.
        /// </summary>
        private bool _ignoreFocusPointInCanvasChange;
        /// <summary>
        /// False only while UpdateFocusPointInCanvas writes FocusPointInCanvas itself, so the
        /// change handler does not push that value back to the model.
        /// </summary>
        private bool _recalculateFocusPoint;
        /// <summary>
        /// Stays null until OnDataContextChanged sees a ViewModel. Methods that use it without a
        /// null check depend on that having happened.
        /// </summary>
        private Scene2DProjectionSplineRoi _scene;
        private VisuManagerPanorama _visuManager;
        private ILogger _logger;
        /// <summary>
        /// Canvas size at the last finished render. It stays (0,0) until then, and
        /// OnSceneSizeChanged treats that as a reason to force a render.
        /// </summary>
        private Size _renderDimension;
        private IAnnotationWpfFactory _annotationWpfAdapterFactory;

        #endregion <<< Member Variables >>>

        #region <<< Constructors & Destructor >>>

        /// <summary>
        /// Gives this type a SplineRoiFocusPoint default focus point and routes FocusPointInCanvas
        /// and Volume changes to the static handlers below.
        /// </summary>
        static MediaFrameVolPanoramaView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (MediaFrameVolPanoramaView), new FrameworkPropertyMetadata(typeof (MediaFrameVolPanoramaView)));

            FocusPointProperty.OverrideMetadata(typeof(MediaFrameVolPanoramaView), new FrameworkPropertyMetadata(new SplineRoiFocusPoint()));
            FocusPointInCanvasProperty.OverrideMetadata(typeof(MediaFrameVolPanoramaView), new PropertyMetadata(OnFocusPointInCanvasChanged));
            VolumeProperty.OverrideMetadata(typeof(MediaFrameVolPanoramaView), new PropertyMetadata(OnVolumeChanged));
        }

        /// <summary>
        /// In design mode Initialize is skipped, so the logger, scene view and flags keep their
        /// defaults.
        /// </summary>
        public MediaFrameVolPanoramaView()
        {
            if (DesignTime.IsInDesignMode)
                return;

            Initialize();
        }

        #endregion <<< Constructors & Destructor >>>

        #region <<< Properties >>>

        public bool HighPerformance
        {
            get { return (bool)GetValue(HighPerformanceProperty); }
            set { SetValue(HighPerformanceProperty, value); }
        }

        protected override VisuManager.VisuManager VisuManager
        {
            get { return _visuManager; }
        }

        protected override IAnnotationAdapterFactory AnnotationQuatatoAdapterFactory
        {
            // This view uses no Quatato annotations, so an empty factory is returned.
            get { return new EmptyAnnotationFactory(); }
        }

        protected override IAnnotationWpfFactory AnnotationWpfAdapterFactory
        {
            get { return _annotationWpfAdapterFactory; }
        }

        /// <summary>
        /// Yields null when the base focus point is not an ISplineRoiFocusPoint.
        /// </summary>
        private ISplineRoiFocusPoint FocusPoint
        {
            get { return base.FocusPoint as ISplineRoiFocusPoint; }
        }

        #endregion <<< Properties >>>

        #region <<< Methods >>>

        /// <summary>
        /// Accepts a canvas point only if its patient coordinates fall inside the ROI: X strictly
        /// between RoiStart and RoiEnd, and |Y| at most half the height. With RoiStart 0, RoiEnd
        /// 100 and Height 20, patient (50, 8) is accepted, while (50, 12) or (100, 0) is dropped
        /// without notice.
        /// </summary>
        public void SetFocusPointInCanvas(Point focusPointInCanvas)
        {
            var roi = _scene.RegionOfInterest;

            Point3D focusPointPatient = _scene.CanvasToPatient(focusPointInCanvas);
            if (focusPointPatient.X >= (roi.RoiEnd))
                return;
            if (focusPointPatient.X <= (roi.RoiStart))
                return;
            if (Math.Abs(focusPointPatient.Y) > (roi.Height)/2d)
                return;

            FocusPointInCanvas = focusPointInCanvas;
        }

        /// <summary>
        /// Sets the spline roi position on the model.
        /// </summary>
        /// <param name="roiPosition"></param>
        public void SetSplineRoiPosition(Point3D roiPosition)
        {
            ((IMediaFrameSplineRoiFocusPoint) ViewModel.Model).SetRoiPosition(roiPosition);
        }

        /// <summary>
        /// A change in the ROI position's Y of more than 0.001 updates the ROI before it is handed
        /// to the scene. The scene reads the current FocusPoint property rather than newFocusPoint.
        /// </summary>
        protected override void OnFocusPointChanged(IFenterixFocusPoint oldFocusPoint, IFenterixFocusPoint newFocusPoint)
        {
            var oldPos = oldFocusPoint.RoiPosition;
            if (!FloatingPointExtensions.AlmostEqual(oldPos.Y, newFocusPoint.RoiPosition.Y, 0.001))
                FocusPoint.Roi.Update();

            // A different ROI object means new image data, so a loading state is shown unless
            // HighPerformance is on.
            if (newFocusPoint.Roi != oldFocusPoint.Roi && !HighPerformance)
                IsVolumeLoading = true;

            //update ROI position and offset
            _scene.RegionOfInterest = FocusPoint.Roi;
            // Set after the assignment above because the offset belongs to the ROI object just
            // installed. The normal offset comes from RoiPosition.Y.
            _scene.RegionOfInterest.RoiOffsetNormal = FocusPoint.RoiPosition.Y;
            _scene.RenderScene();
        }

        protected override void OnFinishedRendering(TimeSpan logicalTime)
        {
            // Recorded first so OnSceneSizeChanged compares new sizes against the size actually
            // rendered.
            _renderDimension = _scene.RenderDevice.CurrentCanvasDimension;

            // SingleOrDefault throws if the scene holds more than one such model.
            var smv = _scene.SceneModels.OfType<SceneModelVolume2DImage<Scene2DProjectionSplineRoi>>()
                .SingleOrDefault();

            // The base handling waits for the image calculation, but the focus-point sync below
            // runs on every finished render.
            if (smv != null && smv.ImageCalculationCompleted)
                base.OnFinishedRendering(logicalTime);

            if (_ignoreFocusPointInCanvasChange)
            {
                _ignoreFocusPointInCanvasChange = false;
                return;
            }

            UpdateFocusPointInCanvas();
        }

        private static void OnFocusPointInCanvasChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            var fmView = view as MediaFrameVolPanoramaView;

            // Skips changes on other types, the view's own writes, and changes made before the
            // view is loaded.
            if (fmView == null || !fmView._recalculateFocusPoint || !fmView.IsLoaded)
                return;

            // The flag belongs to this instance; its next finished render consumes it and skips
            // its own canvas update.
            fmView._ignoreFocusPointInCanvasChange = true;

            fmView.SetSplineRoiPosition(fmView.ConvertFocusPointInCanvasToFocusPointRoi());
        }
        private static void OnVolumeChanged(object view, DependencyPropertyChangedEventArgs eventArgs)
        {
            var fmView = view as MediaFrameVolPanoramaView;

            if (fmView == null)
                return;

            if (DesignTime.IsInDesignMode)
                return;

            // This direct cast throws if the new value is not an IVolumeModelAdapter, while the
            // old value silently becomes null.
            var volumeAdapter = (IVolumeModelAdapter) eventArgs.NewValue;

            fmView.OnVolumeChanged(volumeAdapter, eventArgs.OldValue as IVolumeModelAdapter);
        }

        private void Initialize()
        {
            _logger = LoggerService.GetInstance().GetLogger(GetType());

            SceneViewObj = new SceneView();
            ((RenderDeviceWpfDX) SceneViewObj).Image.SizeChanged += OnSceneSizeChanged;
            // From here on, outside canvas focus-point changes reach the model.
            _recalculateFocusPoint = true;
        }

        protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            base.OnDataContextChanged(sender, dependencyPropertyChangedEventArgs);

            if (ViewModel == null)
                return;

            // Built once. Later DataContext changes keep the scene, annotation factory and
            // visualization manager made for the first model.
            if (_scene == null)
            {
                _scene = new FenterixSceneSplineRoiProjection(ViewModel.Model as IMediaFrameSplineRoiFocusPoint);
                _scene.RegionOfInterest = FocusPoint.Roi;
                _scene.RenderDevice = (IRenderDevice)SceneViewObj;

                _annotationWpfAdapterFactory = new PanoramaWpfAnnotationFactory(_scene, this, new NotifyPropertyChangedListenerFactory());

                // The visualization manager starts with the view's current brightness, contrast
                // and gamma.
                var visuManager = new VisuManagerPanorama(_scene);
                visuManager.Brightness = Brightness;
                visuManager.Contrast = Contrast;
                visuManager.Gamma = Gamma;
                _visuManager = visuManager;
            }
        }

        private void UpdateFocusPointInCanvas()
        {
            // Runs only once the canvas has a non-default size and the view is loaded. The flag is
            // lowered around the write so the change handler ignores it.
            if (!_scene.RenderDevice.CurrentCanvasDimension.Equals(default(Size)) && IsLoaded)
            {
                _recalculateFocusPoint = false;

                FocusPointInCanvas = ConvertFocusPointRoiToFocusPointInCanvas();

                _recalculateFocusPoint = true;
            }
        }

        private void OnVolumeChanged(IVolumeModelAdapter volumeAdapter, IVolumeModelAdapter oldVolumeAdapter)
        {
            Logger.DebugFormat("ViewInstance {0}: OnVolumeChanged", InstanceNo);

            if (volumeAdapter == null)
                return;

            // This may be null. SetVolume below is still called with it when the ids differ, and
            // the method then returns before touching the extent.
            var volume = AccessHelper<VolumeScan>.AccessInternalData(volumeAdapter);

            //skip setting the volume again if the same volume is set
            if (oldVolumeAdapter.GetValueOrDefault(adapter => adapter.Data.Id, -1) != volumeAdapter.Data.Id)
            {
                Logger.DebugFormat("ViewInstance {0}: OnVolumeChanged: Setting VolScan", InstanceNo);
                _visuManager.SetVolume(volume, HighPerformance);
                SetInitialLut();
            }

            if (volume == null)
                return;

            // The extent combines the volume's extent with the model's radius.
            _scene.SceneExtent = new SceneExtent(volumeAdapter.Data.Extent, ViewModel.Model.Radius);
            _scene.RenderScene();
        }

        /// <summary>
        /// Maps the canvas point at depth 0.5 through ContentToProjection. Canvas moves change only
        /// the ROI position's X and Z, and Y keeps the current normal offset. Each invalid case
        /// logs a warning and returns the origin.
        /// </summary>
        private Point3D ConvertFocusPointInCanvasToFocusPointRoi()
        {
            var dim = _scene?.RenderDevice?.CurrentCanvasDimension;
            if (dim == null || dim.Value.Width.AlmostEqual(0) || dim.Value.Height.AlmostEqual(0))
            {
                _logger.Warn("The current canvas dimension was (0, 0) or resolution is 0.0");
                return new Point3D();
            }

            if (!FocusPointInCanvas.IsValid())
            {
                _logger.Warn(string.Format("FocusPointInCanvas not valid ({0})", FocusPointInCanvas));
                return new Point3D();
            }

            // recalculate ROI position
            Point3D newPos = ViewModel.Model.ContentToProjection(new Point3D(FocusPointInCanvas.X, FocusPointInCanvas.Y, 0.5));
            if (!newPos.IsValid())
            {
                _logger.Warn(string.Format("converted focusPoint is not valid ({0})", newPos));
                return new Point3D();
            }

            // Z must copy the projected Y before Y is overwritten with the current offset.
            newPos.Z = newPos.Y;
            newPos.Y = FocusPoint.RoiPosition.Y;

            return newPos;
        }

        /// <summary>
        /// The inverse of the conversion above: RoiPosition X and Z become projection X and Y at
        /// depth 0. For example, RoiPosition (30, 2, 5) becomes (30, 5, 0) before
        /// ProjectionToContent. Failures log a warning and return (0,0).
        /// </summary>
        private Point ConvertFocusPointRoiToFocusPointInCanvas()
        {
            if (_scene == null)
            {
                _logger.Warn("The current canvas dimension was (0, 0) or resolution is 0.0");
                return new Point();
            }

            var dim = _scene.RenderDevice?.CurrentCanvasDimension;
            if (dim == null || dim.Value.Width.AlmostEqual(0) || dim.Value.Height.AlmostEqual(0))
            {
                _logger.Warn("The current canvas dimension was (0, 0) or resolution is 0.0");
                return new Point();
            }

            if (!FocusPoint.RoiPosition.IsValid())
            {
                _logger.Warn(string.Format("FocusPoint.RoiPosition not valid ({0})", FocusPoint.RoiPosition));
                return new Point();
            }

            // project focus point roi onto canvas pos
            var focusPointInCanvas = ViewModel.Model.ProjectionToContent(new Point3D(FocusPoint.RoiPosition.X, FocusPoint.RoiPosition.Z, 0.0));

            if (!focusPointInCanvas.IsValid())
            {
                _logger.Warn(string.Format("WorldToCanvasPixel returned NaN: {0}", _scene.RenderDevice.CurrentCanvasDimension));
                return new Point();
            }

            return focusPointInCanvas;
        }

        private void OnSceneSizeChanged(object sender, SizeChangedEventArgs eventArgs)
        {
            // A render done at zero size leaves a blank image, so a new render is forced once the
            // size is known.
            if (_renderDimension == default(Size))
            {
                _logger.Warn("The scene was rendered with size (0,0) => force a render scene after size changed.");
                _scene.RenderScene();
            }

            // The canvas focus point is recomputed only when the new size differs from the last
            // rendered size.
            if (!_renderDimension.Equals(eventArgs.NewSize))
                UpdateFocusPointInCanvas();
        }
        #endregion <<< Methods >>>
    }
}
