#region Using-Directives

using log4net;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Visualization;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.DX;
using Evvovik.Quatato.Visualization.Rendering;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using EventHandler = System.EventHandler;

#endregion

namespace Evvovik.Quatato.UI
{
    /// <summary>
    /// Interaction logic for the control.
    /// </summary>
    public partial class RenderDeviceWpfDX : InteractionControlWpf, IRenderDevice, INotifyPropertyChanged
    {
        #region Private constants
        #endregion

        #region Private static fields

        /// <summary>
        /// The log4net logger used throughout the whole app
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(RenderDeviceWpfDX));

        /// <summary>
        /// Counts the number of instances of this type being created.
        /// </summary>
        private static int _instanceCount = 0;

        #endregion

        #region Private fields

        /// <summary>
        /// The lock used when obtaining exclusive access to the render dimension data.
        /// </summary>
        private readonly object renderDimensionLock = new object();

        /// <summary>
        /// The lock used when obtaining exclusive access to the force render flag.
        /// </summary>
        private readonly object forceRenderLock = new object();

        /// <summary>
        /// The lock used when obtaining exclusive access to the render pass and the shutdown state.
        /// </summary>
        private readonly object renderLock = new object();

        /// <summary>
        /// The lock used when obtaining exclusive access to the <see cref="_logicalTime"/>
        /// </summary>
        private readonly object _logicalTimeLock = new object();

        /// <summary>
        /// The control's instance number.
        /// </summary>
        private readonly int _instanceNo;

        /// <summary>
        /// The weak event handler that receives shutdown requests.
        /// </summary>
        private readonly WeakEventHandler _shutDownStartedEventHandler;

        /// <summary>
        /// The weak event handler that receives shutdown finished notifications.
        /// </summary>
        private readonly WeakEventHandler _shutDownFinishedEventHandler;

        /// <summary>
        /// The weak event handler that uses a hook for an application-wide rendering event.
        /// </summary>
        private readonly WeakEventHandler _compositionTargetOnRenderingHandler;

        /// <summary>
        /// The weak event handler that receives dispatcher ticks.
        /// </summary>
        private readonly WeakEventHandler _timerTickHandler;

        /// <summary>
        /// Holds the render engine used by this instance.
        /// </summary>
        private RenderEngine _engine;

        /// <summary>
        /// True if the instance has been shut down.
        /// </summary>
        private bool _isShutdown = false;

        /// <summary>
        /// If true, the D3DImage will be updated on next render pass.
        /// </summary>
        private bool _updateD3DRenderingRequired = false;

        /// <summary>
        /// If true, the FramebufferDimensions will be updated on next render pass.
        /// </summary>
        private bool _updateFramebufferSizeRequired = false;

        /// <summary>
        /// If true, a render call is issued on next measure call.
        /// </summary>
        private bool _forceRenderDuringNextMeasure = false;

        /// <summary>Value for <see cref="CurrentRenderSizeLimit"/></summary>
        private Size _currentRenderSizeLimit;

        /// <summary>
        /// The dimensions the scene is rendered to.
        /// </summary>
        private Size _rendertimeCanvasDimension;

        /// <summary>
        /// The dimension used internally, i.e. for shadowmaps or IBL
        /// </summary>
        private Dimension framebufferDimension;

        /// <summary>
        /// Last time a render action was lauched by the application-wide delegate. 
        /// </summary>
        private TimeSpan _lastRenderCheck;

        /// <summary>
        /// Timing of the current composition target rendering pass.
        /// </summary>
        private TimeSpan _logicalTime;

        /// <summary>
        /// Timer that periodically measures the actual size of the render window.
        /// </summary>
        private DispatcherTimer _sizeTimer;

        #endregion

        /// <summary>
        /// Constructs an instance of this class.
        /// </summary>
        public RenderDeviceWpfDX()
        {
            InitializeComponent();

            // In the designer the constructor stops here, so _engine, the timer and the handlers
            // stay null.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Bail out if we're in the designer.
                return;
            }
            
            // Interlocked gives each instance a unique number even when controls are created on
            // several threads. The number only appears in log messages.
            _instanceNo = Interlocked.Increment(ref RenderDeviceWpfDX._instanceCount);
            Logger.DebugFormat(CultureInfo.InvariantCulture, "Ctor RenderDeviceWpfDX instance {0}", _instanceNo);

            // The handlers are kept in fields so the same objects can be removed again in
            // DeinitializeEngine and Shutdown.
            _shutDownStartedEventHandler = new WeakEventHandler(ShutdownStarted);
            _shutDownFinishedEventHandler = new WeakEventHandler(ShutdownFinished);
            _compositionTargetOnRenderingHandler = new WeakEventHandler(CompositionTargetRendering);
            _timerTickHandler = new WeakEventHandler(SizeTimerTick);

            _parentImage.SizeChanged += ParentImageSizeChanged;
            _eventTranslator = new EventTranslatorWpf(_parentImage);
            // The timer only raises _updateFramebufferSizeRequired. The resize itself happens in
            // the next rendering event.
            _sizeTimer = new DispatcherTimer(DispatcherPriority.Render);
            _sizeTimer.Tick += _timerTickHandler;
            _sizeTimer.Interval = TimeSpan.FromMilliseconds(250);

            _engine = new RenderEngineWpfDX(this, _d3dImage); 

            // The engine's maximum texture size tightens the global maximum render size before the
            // limit below is taken from it.
            Size maxRenderSize = new Size(_engine.GetMaxSupportedTextureWidth(), _engine.GetMaxSupportedTextureHeight());
            if (maxRenderSize != Size.Empty)
            {
                SceneExtensions.AdaptMaximumRenderSize(new Size(maxRenderSize.Width, maxRenderSize.Height));
            }

            // The field starts at 0x0, so unless the maximum is also 0x0 this passes the equality
            // check. The setter then clamps the value and flags a framebuffer update.
            CurrentRenderSizeLimit = SceneExtensions.MaximumRenderSize;
            // A 0x0 framebuffer blocks rendering until UpdateFramebufferSize has computed a
            // positive size.
            framebufferDimension = new Dimension(0, 0);
            _rendertimeCanvasDimension = Size.Empty;
            // This runs before InitializeEngine, while Engine.Scene may still be null. The first
            // measure pass then forces a full render.
            ForceRenderDuringNextMeasure();
            InitializeEngine();

            Logger.DebugFormat(CultureInfo.InvariantCulture, "Ctor RenderDeviceWpfDX instance {0} completed.", _instanceNo);
        }

        /// <summary>
        /// Finalizes an instance of this class.
        /// </summary>
        ~RenderDeviceWpfDX()
        {
            Logger.DebugFormat(CultureInfo.InvariantCulture, "Dtor RenderDeviceWpfDX instance {0}", _instanceNo);
            // Shutdown does nothing if the instance was already shut down, so running it again
            // from here after an explicit shutdown has no further effect.
            this.Shutdown();
        }

        #region Protected Properties

        /// <summary>
        /// Get a reference to the Image
        /// </summary>
        public Image Image
        {
            get
            {
                return _parentImage;
            }
        }

        #endregion Protected Properties

        private void CompositionTargetRendering(object sender, EventArgs eventArgs)
        {
            RenderingEventArgs args = (RenderingEventArgs)eventArgs;
            // LogicalTime is updated before the shutdown and once-per-frame checks, so Render()
            // always returns the time of the latest frame event.
            LogicalTime = args.RenderingTime;

            lock (renderLock)
            {
                if (_isShutdown)
                {
                    Logger.DebugFormat("Trying to render on shut down render device: {0}", _instanceNo);
                    // A rendering event can still arrive after shutdown. The handler then removes
                    // itself instead of touching the disposed engine.
                    CompositionTarget.Rendering -= _compositionTargetOnRenderingHandler;
                }
                else
                {
                    // CompositionTarget.Rendering can fire more than once for the same frame with
                    // an identical RenderingTime. Comparing against the last handled time keeps
                    // this to one pass per frame. MeasureOverride resets _lastRenderCheck to zero
                    // so that a forced render still gets through within the same frame.
                    if (_lastRenderCheck != args.RenderingTime)
                    {
                        // The framebuffer is resized before the render below, so this pass already
                        // uses the new size.
                        if (_updateFramebufferSizeRequired)
                        {
                            UpdateFramebufferSize();
                            _updateFramebufferSizeRequired = false;
                        }

                        _lastRenderCheck = args.RenderingTime;

                        // When the control is hidden or the framebuffer is empty,
                        // _updateD3DRenderingRequired stays set. The render then happens on the
                        // first frame where both conditions hold.
                        if (_updateD3DRenderingRequired && IsVisible)
                        {
                            if (FramebufferDimension.X > 0 && FramebufferDimension.Y > 0)
                            {
                                lock (forceRenderLock)
                                {
                                    if (_forceRenderDuringNextMeasure)
                                    {
                                        Engine.SynchronizeNextRenderPass();
                                    }
                                }

                                // The rendertime snapshot is written under renderDimensionLock.
                                // Readers of RendertimeDimensions then see zoom, panning, canvas
                                // size and resolution from the same pass.
                                lock (renderDimensionLock)
                                {
                                    RendertimeSceneZoom = _engine.Scene.ZoomFactor;
                                    RendertimeScenePanning = _engine.Scene.Panning;
                                    RendertimeCanvasDimension =
                                        new Size(m_imageContainer.RenderSize.Width, m_imageContainer.RenderSize.Height);
                                    RendertimeCanvasResolution = Scene.CalculateResolution(_engine.Scene.SceneExtent.Radius,
                                        _engine.Scene.ZoomFactor, m_imageContainer.RenderSize.Width, m_imageContainer.RenderSize.Height);
                                }
                                
                                // Perform render steps sent to underlying device.
                                _engine.Render();

                                // This flag is only cleared after a completed render. Render()
                                // sets it again to request the next one.
                                _updateD3DRenderingRequired = false;
                                
                                lock (forceRenderLock)
                                {
                                    _forceRenderDuringNextMeasure = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void D3DImageIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void DeinitializeEngine()
        {
            Logger.DebugFormat("DeinitializeEngine() for render device: {0}", _instanceNo);

            if (_engine == null)
            {
                return;
            }

            // Hooks are only added after a successful Initialize. Removal is tied to the
            // Initialized state for the same reason.
            if (_engine.State != RenderEngine.InitializationState.Initialized)
            {
                return;
            }

            Logger.DebugFormat("Removing rendering hook for render device: {0}", _instanceNo);
            CompositionTarget.Rendering -= _compositionTargetOnRenderingHandler;

            Dispatcher.ShutdownStarted -= _shutDownStartedEventHandler;
            Dispatcher.ShutdownFinished -= _shutDownFinishedEventHandler;

            // A failure is reported but not rethrown. Shutdown therefore still stops the timer and
            // disposes the engine.
            try
            {
                _engine.Deinitialize();
            }
            catch (Exception exc)
            {
                MessageBox.Show(string.Format("Deinitialization of render engine failed: {0}", exc.Message), "Error", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        private void InitializeEngine()
        {
            Logger.DebugFormat("InitializeEngine() for render device: {0}", _instanceNo);

            CheckShutdown();

            // Calling this again re-creates the engine state. An engine in any state other than
            // Uninitialized is left alone below.
            if (_engine.State == RenderEngine.InitializationState.Initialized)
            {
                DeinitializeEngine();
            }

            if (_engine.State != RenderEngine.InitializationState.Uninitialized)
            {
                return;
            }

            // The flag is set before initialization so that the first rendering event after
            // hooking up draws a frame.
            _updateD3DRenderingRequired = true;

            {
                try
                {
                    _engine.Initialize();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(string.Format("Initialization of render engine failed: {0}", exc.Message), "Error", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    // When initialization fails, no rendering hook, timer or shutdown handler is
                    // registered.
                    return;
                }

                Logger.DebugFormat("Adding render hook for render device: {0}", _instanceNo);
                CompositionTarget.Rendering += _compositionTargetOnRenderingHandler;

                _sizeTimer.Start();

                Dispatcher.ShutdownStarted += _shutDownStartedEventHandler;
                Dispatcher.ShutdownFinished += _shutDownFinishedEventHandler;
            }
        }

        /// <summary>
        /// Prepare for the application to shut down.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void ShutdownStarted(object sender, EventArgs e)
        {
            Logger.DebugFormat("ShutdownStarted: Final shutdown handling started for render device: {0}", _instanceNo);

            if (Engine != null)
            {
                // This runs while the dispatcher is still active. Shutdown itself is left to
                // ShutdownFinished.
                Engine.PrepareForApplicationShutdown();
            }
            
            Logger.DebugFormat("ShutdownStarted: Render loop shut down by render device: {0}", _instanceNo);
        }

        /// <summary>
        /// Final shutdown.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void ShutdownFinished(object sender, EventArgs e)
        {
            Logger.DebugFormat("ShutdownFinished: Final shutdown for render device: {0}", _instanceNo);

            Shutdown();
        }

        /// <summary>
        /// Shutdown the binary.
        /// </summary>
        public void Shutdown()
        {
            // This runs under renderLock, so shutdown cannot interleave with a render pass.
            // _isShutdown is set first, so a rendering event waiting on the lock sees it and
            // unhooks itself.
            lock (renderLock)
            {
                if (!_isShutdown)
                {
                    Logger.DebugFormat("Shutting down render device: {0}", _instanceNo);
                    _isShutdown = true;

                    // OnShutdown runs before the engine is deinitialized and disposed, so
                    // overrides can still reach Engine.
                    OnShutdown();

                    DeinitializeEngine();

                    if (_sizeTimer != null)
                    {
                        _sizeTimer.Stop();
                        _sizeTimer.Tick -= _timerTickHandler;
                        _parentImage.SizeChanged -= ParentImageSizeChanged;
                    }

                    if (_engine != null)
                    {
                        Logger.DebugFormat("Calling Engine dispose for device: {0}", _instanceNo);
                        _engine.Dispose();
                        // After this, Engine returns null. Methods that call CheckShutdown throw
                        // instead of using it.
                        _engine = null;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the render device is shut down.
        /// </summary>
        protected virtual void OnShutdown()
        {
            // Do nothing.
        }

        #region IRenderDevice members

        /// <summary>
        /// Gets the currently rendering underlying render engine.
        /// </summary>
        /// <value>Holds the reference to the underlying render engine.</value>
        public RenderEngine Engine { get { return _engine; } }

        /// <summary>
        /// Gets the dispatcher of the render device.
        /// </summary>
        Dispatcher IRenderDevice.Dispatcher
        {
            get { return Dispatcher; }
        }

        /// <summary>
        /// Gets or sets the frame buffer dimension derived from the 
        /// <see cref="CurrentCanvasDimension"/>
        /// </summary>
        /// <value>
        /// Holds the image size to be used internally.
        /// </value>
        public Dimension FramebufferDimension
        {
            get
            {
                lock (renderDimensionLock)
                {
                    return framebufferDimension;
                }
            }

            // This setter takes no lock of its own. Its callers, UpdateFramebufferSize and
            // RenderToBitmapSource, already hold renderDimensionLock.
            private set
            {
                if (framebufferDimension.Equals(value))
                {
                    return;
                }

                framebufferDimension = value;
                NotifyPropertyChanged("FramebufferDimension");
                NotifyPropertyChanged("CurrentDimensions");
                NotifyPropertyChanged("RendertimeDimensions");
            }
        }

        /// <summary>
        /// Gets the dimensions currently set on the render device.
        /// </summary>
        /// <value>
        /// Holds the current framebuffer and canvas dimensions together with zoom and panning.
        /// </value>
        public RenderDeviceDimensions CurrentDimensions
        {
            get
            {
                // The lock is reentrant, so the nested FramebufferDimension getter can take it
                // again. The resolution combines the current canvas with the zoom of the last
                // pass. This reads _engine.Scene, so it only works while the engine exists.
                lock (renderDimensionLock)
                {
                    return new RenderDeviceDimensions
                    {
                        FramebufferDimension = FramebufferDimension,
                        CanvasDimension = CurrentCanvasDimension,
                        CanvasResolution = Scene.CalculateResolution(_engine.Scene.SceneExtent.Radius, RendertimeSceneZoom,
                            CurrentCanvasDimension.Width, CurrentCanvasDimension.Height),
                        Panning = RendertimeScenePanning,
                        ZoomFactor = RendertimeSceneZoom
                    };
                }
            }
        }

        /// <summary>
        /// Gets the dimensions used during the last render pass.
        /// </summary>
        /// <value>
        /// Holds the rendertime framebuffer and canvas dimensions together with zoom and panning.
        /// </value>
        public RenderDeviceDimensions RendertimeDimensions
        {
            get
            {
                lock (renderDimensionLock)
                {
                    return new RenderDeviceDimensions
                    {
                        FramebufferDimension = FramebufferDimension,
                        CanvasDimension = RendertimeCanvasDimension,
                        CanvasResolution = RendertimeCanvasResolution,
                        Panning = RendertimeScenePanning,
                        ZoomFactor = RendertimeSceneZoom
                    };
                }
            }
        }

        /// <summary>
        /// Gets the last completely rendered frame <see cref="CurrentCanvasDimension"/>.
        /// </summary>
        /// <value>
        /// Holds the image size during the rendertime render pass.
        /// </value>
        public Size RendertimeCanvasDimension
        {
            get
            {
                lock (renderDimensionLock)
                {
                    return _rendertimeCanvasDimension;
                }
            }

            private set
            {
                if (_rendertimeCanvasDimension.Equals(value))
                {
                    return;
                }

                _rendertimeCanvasDimension = value;
                NotifyPropertyChanged("RendertimeCanvasDimension");
                NotifyPropertyChanged("RendertimeDimensions");
            }
        }

        /// <summary>Gets the current rendersize limit.</summary>
        /// <value>The rendertarget size limit.</value>
        public Size CurrentRenderSizeLimit
        {
            get { return _currentRenderSizeLimit; }
            set
            {
                if (_currentRenderSizeLimit == value)
                {
                    return;
                }

                // The stored limit never exceeds MaximumRenderSize. Example: with a maximum of
                // 4096x4096, setting 8000x3000 stores 4096x3000.
                _currentRenderSizeLimit = new Size(
                    Math.Min(SceneExtensions.MaximumRenderSize.Width, value.Width),
                    Math.Min(SceneExtensions.MaximumRenderSize.Height, value.Height));
                // The new limit takes effect on the next rendering event, not immediately.
                _updateFramebufferSizeRequired = true;

                NotifyPropertyChanged("CurrentRenderSizeLimit");
            }
        }
        /// <summary>
        /// Gets or sets the timing information from the last render action.
        /// </summary>
        /// <value>
        /// Holds the timing information during the rendertime render pass.
        /// </value>
        public TimeSpan LogicalTime
        {
            get
            {
                lock (_logicalTimeLock)
                {
                    return _logicalTime;
                }
            }

            private set
            {
                // TimeSpan wraps a 64-bit value, and the lock keeps reads and writes whole across
                // threads.
                lock (_logicalTimeLock)
                {
                    _logicalTime = value;
                }
            }
        }

        /// <summary>
        /// Gets the canvas resolution used during the last render pass.
        /// </summary>
        /// <value>Holds the rendertime canvas resolution.</value>
        protected double RendertimeCanvasResolution { get; private set; }

        /// <summary>
        /// Gets the zoom factor used during the last render pass.
        /// </summary>
        /// <value>Holds the rendertime zoom factor.</value>
        protected double RendertimeSceneZoom { get; private set; }

        /// <summary>
        /// Gets the scene panning used during the last render pass.
        /// </summary>
        /// <value>Holds the rendertime scene panning.</value>
        protected Vector RendertimeScenePanning { get; private set; }

        /// <summary>
        /// Gets or sets the current size of the rendering component.
        /// </summary>
        /// <value>Holds the value of the <see cref="DependencyProperty"/>.</value>
        public Size CurrentCanvasDimension
        {
            get { return (Size)GetValue(CurrentCanvasDimensionProperty); }
            private set
            {
                SetValue(CurrentCanvasDimensionProperty, value);
                NotifyPropertyChanged("CurrentCanvasDimension");
                NotifyPropertyChanged("CurrentDimensions");
            }
        }

        /// <summary>Ouputs the data from the current frame buffer as BitmapSource.</summary>
        /// <param name="width">The width of the resulting image or 0 to use the maximum render size limit.</param>
        /// <param name="height">The height of the resulting image or 0 to use the maximum render size limit.</param>
        /// <param name="zoom">The zoom facror to be used for rendering this image.</param>
        /// <param name="panning">The panning to be used for rendering this image.</param>
        /// <param name="camera">The camera to be used for rendering this image.</param>
        /// <param name="screenOffset">Offset of the IRS viewport on the render device.</param>
        /// <returns>
        /// A <see cref="BitmapSource"/> holding the rendered image.
        /// </returns>
        public BitmapSource RenderToBitmapSource(int width, int height, double zoom, Vector panning,
            CompiledCamera camera, Vector screenOffset)
        {
            return RenderToBitmapSource(width, height, zoom, panning, camera, screenOffset, null);
        }

        public BitmapSource RenderToBitmapSource(int width, int height, double zoom, Vector panning,
            CompiledCamera camera, Vector screenOffset, Action<BitmapSource> postRenderAction)
        {
            Logger.Debug("RenderToBitmapSource called()"); 
            
            CheckShutdown();

            // The requested size is fitted into MaximumRenderSize while keeping the aspect ratio.
            // Example: 8000x2000 against 4096x4096 has aspect 4, so the result is 4096x1024. A
            // width or height of 0 gives a zero dimension and the method throws.
            Dimension imageSize = LimitSize(new Size(width, height), SceneExtensions.MaximumRenderSize);
            if (imageSize.X <= 0 || imageSize.Y <= 0)
            {
                throw new ArgumentOutOfRangeException("Width and Height must be > 0 : (width " + width + ", height " + height +
                                                      ")");
            }

            BitmapSource bitmapSource;

            // The engine lock is held across swapping in the export settings, rendering, and
            // restoring them. The settings change and their restore therefore happen under one
            // exclusive access.
            using (IRenderEngineLock renderLock = _engine.GetExclusiveAccess())
            {
                RenderDeviceDimensions dims;
                double orgZoom;
                Vector orgPanning;

                lock (renderDimensionLock)
                {
                    // The rendertime values are captured before they are overwritten. They are
                    // written back once the offscreen pass is done.
                    dims = RendertimeDimensions;
                    orgZoom = _engine.Scene.ZoomFactor;
                    orgPanning = _engine.Scene.Panning;

                    // Setup scene to cloned settings.
                    _engine.Scene.ZoomFactor = zoom;
                    _engine.Scene.Panning = panning;

                    RendertimeSceneZoom = zoom;
                    RendertimeScenePanning = panning;
                    // During the pass the framebuffer holds the limited size while the canvas
                    // holds the requested size. Coordinate transforms done in postRenderAction map
                    // between these two.
                    FramebufferDimension = new Dimension(imageSize.X, imageSize.Y);
                    RendertimeCanvasDimension = new Size(width, height);
                    _engine.OnSetupCamera(renderLock, camera);
                }

                _engine.Scene.ForceSynchronousProjectionImageGeneration();

                InvalidateProperty(CameraProperty);

                // Perform actual render action.
                bitmapSource = _engine.RenderToBitmapSource(renderLock, screenOffset);

                // postRenderAction runs while the export settings are still active. ProjectRoi
                // relies on this to read the offscreen FramebufferDimension and
                // RendertimeDimensions.
                if (postRenderAction != null)
                {
                    postRenderAction(bitmapSource);
                }

                // Reset original scene settings.
                lock (renderDimensionLock)
                {
                    RendertimeScenePanning = dims.Panning;
                    RendertimeSceneZoom = dims.ZoomFactor;
                    FramebufferDimension = dims.FramebufferDimension;
                    RendertimeCanvasDimension = dims.CanvasDimension;

                    _engine.Scene.ZoomFactor = orgZoom;
                    _engine.Scene.Panning = orgPanning;
                    _engine.OnSetupCamera(renderLock, Camera);
                }

                // After the restore the scene is regenerated synchronously and rendered again. The
                // on-screen image then matches the original zoom, panning and camera.
                _engine.Scene.ForceSynchronousProjectionImageGeneration();
                _engine.SynchronizeNextRenderPass();
                _engine.Scene.RenderScene();
            }

            Logger.Debug("RenderToBitmapSource completed()"); 
            return bitmapSource;
        }

        /// <summary>
        /// Gets the <see cref="ImageSource"/> of the underlying image used for visualization.
        /// </summary>
        /// <value>Holds the value of the <see cref="DependencyProperty"/>.</value>
        public ImageSource ImageSource
        {
            get
            {
                return _d3dImage;
            }
        }

        /// <summary>Obtain the calculated ROI on screen space using the given image size and camera transformation.</summary>
        /// <param name="assumedWidth">Image (Canvas) width.</param>
        /// <param name="assumedHeight">Image (Canvas) Height.</param>
        /// <param name="assumedZoom">Zoom factor.</param>
        /// <param name="assumedPanning">Panning.</param>
        /// <param name="canvasResolution">Calculated canvas resolution.</param>
        /// <param name="renderingResolution">Calculated rendering resolution.</param>
        /// <param name="renderingDimensions">The dimensions of the full rendering  pixel buffer.</param>
        /// <param name="sceneRoiOnFramebuffer">The Rect holding the calculated ROI based on the rendering dimensions.
        /// To be used with scene rendering or screenshots.</param>
        /// <param name="sceneRoiOnCanvas">The Rect holding the calculated ROI based on the canvas dimensions.
        /// To be used with visualization overlays.</param>
        public void ProjectRoi(double assumedWidth, double assumedHeight, double assumedZoom, Vector assumedPanning,
            out double canvasResolution, out double renderingResolution, out Dimension renderingDimensions,
            out Rect sceneRoiOnFramebuffer, out Rect sceneRoiOnCanvas)
        {
            // These defaults make the out values definitely assigned, because the compiler cannot
            // prove that the lambda below ran.
            Rect canvasRoi = Rect.Empty, framebufRoi = Rect.Empty;
            double renderingRes = 0, canvasRes = 0;
            Dimension renderingDim = new Dimension(0, 0);

            // The current dimensions are read once, so the log entry and the comparison use the
            // same snapshot.
            RenderDeviceDimensions currentDimensions = CurrentDimensions;
            RenderEngine.RenderEngineState currentEngineSetup = Engine.CurrentEngineSetup;

            Logger.DebugFormat(
                "ProjectRoi Requested: Framebuffer {0}, {1} ({2}, {3}), Zoom {4} ({5}), Panning {6}, {7} ({8}, {9}), CameraState: {10} ({11})",
                assumedWidth, assumedHeight, currentDimensions.CanvasDimension.Width, currentDimensions.CanvasDimension.Height, assumedZoom, currentDimensions.ZoomFactor,
                assumedPanning.X, assumedPanning.Y, currentDimensions.Panning.X, currentDimensions.Panning.Y,
                _engine.Scene.CameraStateHash, currentEngineSetup.CameraStateHash);

            // Sizes are floored so that the comparison and the offscreen pass work in whole
            // pixels. Example: 800.7 becomes 800.
            assumedWidth = Math.Floor(assumedWidth);
            assumedHeight = Math.Floor(assumedHeight);

            // See if we need to perform an off-screen with maximum render dimensions to obtain the
            // correct information
            if (!currentDimensions.CanvasDimension.Width.AlmostEqual(assumedWidth) ||
                !currentDimensions.CanvasDimension.Height.AlmostEqual(assumedHeight) ||
                currentEngineSetup.CameraStateHash != _engine.Scene.CameraStateHash)
            {
                // Parameters do not match - perform an 'offscreen' rendering prepared exclusively for ROI calculation.
                Logger.Debug("Projecting ROI with settings that differ from current scene setup, performing an offscreen render pass.");

                // The canvas size or camera differs from the current scene, so the ROI is only
                // valid inside an offscreen pass with the assumed settings. The lambda copies the
                // results out while those settings are active.
                RenderToBitmapSource((int) assumedWidth, (int) assumedHeight, assumedZoom, assumedPanning, Camera,
                    new Vector(), (BitmapSource image) =>
                    {
                        // Grab ROI information.
                        _engine.Scene.CalculateProjectedRoiBoundingBox(RendertimeDimensions, out framebufRoi,
                            out canvasRoi);
                        renderingDim = FramebufferDimension;
                        renderingRes = _engine.Scene.Resolution;
                        canvasRes = _engine.Scene.CalculateRendertimeCanvasResolution();
                    });

                sceneRoiOnFramebuffer = framebufRoi;
                sceneRoiOnCanvas = canvasRoi;
                renderingDimensions = renderingDim;
                renderingResolution = renderingRes;
                canvasResolution = canvasRes;
            }
            else
            {
                Logger.Debug("Projecting ROI with settings that match current scene setup, using the current projection.");
                // The settings match the last pass, so the ROI comes from the existing projection
                // without rendering.
                _engine.Scene.CalculateProjectedRoiBoundingBox(out framebufRoi, out canvasRoi);
                sceneRoiOnFramebuffer = framebufRoi;
                sceneRoiOnCanvas = canvasRoi;
                renderingDimensions = FramebufferDimension;
                renderingResolution = _engine.Scene.Resolution;
                canvasResolution = _engine.Scene.CanvasResolution;
            }

            Logger.DebugFormat("ProjectRoi Returned: sceneRoiOnFramebuf {0}, sceneRoiOnCanvas {1}", sceneRoiOnFramebuffer,
                sceneRoiOnCanvas);
        }


        /// <summary>
        /// (From http://msdn.microsoft.com/en-us/library/bb613552.aspx)
        /// This method is invoked when either <see cref="P:System.Windows.FrameworkElement.ActualWidth"/> or 
        /// <see cref="P:System.Windows.FrameworkElement.ActualHeight"/> changes on this element.
        /// </summary>
        /// <param name="sizeInfo">Provides old and new size information, with <see cref="P:System.Windows.SizeChangedInfo.NewSize"/> reflecting the updated size.</param>
        /// <exception cref="T:System.ArgumentNullException">The sizeInfo is null.</exception>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            Logger.DebugFormat("RenderDeviceWpfDX[{0}].OnRenderSizeChanged:{1}->{2}", Name, sizeInfo.PreviousSize ,sizeInfo.NewSize);
            base.OnRenderSizeChanged(sizeInfo);
        }

        #endregion
        #region Transformation methods

        /// <summary>Transforms from canvas pixel coordinates to framebuffer coordinates.</summary>
        /// <param name="canvasPixelCoord">The canvas pixel coordinates.</param>
        /// <param name="renderDims">The render dimensions used to calculate the resulting coordinates.</param>
        /// <returns>Framebuffer coordinates.</returns>
        public Point CanvasPixelToFramebuffer(Point canvasPixelCoord, RenderDeviceDimensions renderDims)
        {
            // The factor is framebuffer pixels per canvas unit. Example: framebuffer 1500 over
            // canvas 1000 gives 1.5, so canvas x=200 maps to 300. A zero canvas size gives
            // infinite or NaN factors, not an exception.
            var renderXFactor = renderDims.FramebufferDimension.X / renderDims.CanvasDimension.Width;
            var renderYFactor = renderDims.FramebufferDimension.Y / renderDims.CanvasDimension.Height;

            return new Point(canvasPixelCoord.X * renderXFactor, canvasPixelCoord.Y * renderYFactor);
        }

        /// <summary>Transforms from canvas pixel coordinates to world coordinates.</summary>
        /// <param name="canvasPixelCoord">The canvas pixel coordinates.</param>
        /// <param name="renderDims">The render dimensions used to calculate the resulting coordinates.</param>
        /// <returns>World coordinates at depth z=.5f.</returns>
        public Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions renderDims)
        {
            // A depth of 0.5 is used when the caller gives none.
            return CanvasPixelToWorld(canvasPixelCoord, renderDims, .5f);
        }

        /// <summary>Transforms from canvas pixel coordinates to world coordinates.</summary>
        /// <param name="canvasPixelCoord">The canvas pixel coordinates.</param>
        /// <param name="renderDims">The render dimensions used to calculate the resulting coordinates.</param>
        /// <param name="depth">The depth.</param>
        /// <returns>The resulting world coordinates.</returns>
        public Point3D CanvasPixelToWorld(Point canvasPixelCoord, RenderDeviceDimensions renderDims, double depth)
        {
            var fbCoord = CanvasPixelToFramebuffer(canvasPixelCoord, renderDims);
            return Engine.FramebufferToWorld(new Point3D(fbCoord.X, fbCoord.Y, depth));
        }

        /// <summary>Transforms from framebuffer coordinates to canvas pixel coordinates.</summary>
        /// <param name="framebufferCoord">The framebuffer coordinates.</param>
        /// <param name="renderDims">The render dimensions used to calculate the resulting coordinates.</param>
        /// <returns>Canvas pixel coordinates.</returns>
        public Point FramebufferToCanvasPixel(Point framebufferCoord, RenderDeviceDimensions renderDims)
        {
            // This is the inverse of CanvasPixelToFramebuffer. Example: canvas 1000 over
            // framebuffer 1500 maps framebuffer x=300 back to 200.
            var renderXFactor = renderDims.CanvasDimension.Width / renderDims.FramebufferDimension.X;
            var renderYFactor = renderDims.CanvasDimension.Height / renderDims.FramebufferDimension.Y;

            return new Point(framebufferCoord.X * renderXFactor, framebufferCoord.Y * renderYFactor);
        }

        /// <summary>Transforms from world coordinates to canvas pixel coordinates.</summary>
        /// <param name="worldCoord">The world coordinates.</param>
        /// <param name="renderDims">The render dimensions used to calculate the resulting coordinates.</param>
        /// <returns>Canvas pixel coordinates.</returns>
        public Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions renderDims)
        {
            // The projection uses the engine's current setup. renderDims only supplies the scale
            // between framebuffer and canvas.
            var fbCoord = Engine.WorldToFramebuffer(worldCoord);
            return FramebufferToCanvasPixel(new Point(fbCoord.X, fbCoord.Y), renderDims);
        }

        /// <summary>Transforms from world coordinates to canvas pixel coordinates.</summary>
        /// <param name="worldCoord">The world coordinates.</param>
        /// <param name="renderDims">The render dimensions used to calculate the resulting coordinates.</param>
        /// <param name="depth">The depth in clip space</param>
        /// <returns>Canvas pixel coordinates.</returns>
        public Point WorldToCanvasPixel(Point3D worldCoord, RenderDeviceDimensions renderDims, out double depth)
        {
            var fbCoord = Engine.WorldToFramebuffer(worldCoord);
            depth = fbCoord.Z;
            return FramebufferToCanvasPixel(new Point(fbCoord.X, fbCoord.Y), renderDims);
        }

        #endregion

        /// <summary>
        /// Transforms the underlying visual (usually the image used internally) to the specified visual.
        /// </summary>
        /// <param name="visual">The visual to transform the image to.</param>
        /// <returns>The transformation used.</returns>
        public GeneralTransform TransformCanvasToVisual(Visual visual)
        {
            return _parentImage.TransformToVisual(visual);
        }

        /// <summary>
        /// Gets the camera used for rendering.
        /// </summary>
        /// <value>Holds the value of the <see cref="DependencyProperty"/>.</value>
        public CompiledCamera Camera
        {
            get { return (CompiledCamera)GetValue(CameraProperty); }
        }

        /// <summary>Renders something.</summary>
        /// <returns>The current logical time. Can be used to render animations in a frame-rate independent way.</returns>
        public TimeSpan Render()
        {
            TimeSpan renderTime = LogicalTime;
            // This only requests a frame. The actual render happens in the next
            // CompositionTarget.Rendering pass, and the returned time is that of the previous
            // frame event.
            _updateD3DRenderingRequired = true;
            return renderTime;
        }
        
        /// <summary>
        /// Forces the next measure call to enforce a render call.
        /// </summary>
        public void ForceRenderDuringNextMeasure()
        {
            CheckShutdown();
            lock (forceRenderLock)
            {
                if (Engine.Scene != null)//We won't be able to generate a projection image, since no context is available yet.
                {
                    Engine.Scene.ForceSynchronousProjectionImageGeneration();
                }
                _forceRenderDuringNextMeasure = true;
            }
        }

        #region Protected Methods and Events

        /// <summary>
        /// Measures the required size needed by the control.
        /// </summary>
        /// <param name="constraint">
        /// The input constraints.
        /// </param>
        /// <returns>
        /// The measured size.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            Size desiredSize = base.MeasureOverride(constraint);
            lock (forceRenderLock)
            {
                if (_forceRenderDuringNextMeasure)
                {
                    // Setting both flags and clearing _lastRenderCheck makes the next rendering
                    // event resize the framebuffer and render, even if a pass already ran for that
                    // frame.
                    _updateFramebufferSizeRequired = true;
                    _updateD3DRenderingRequired = true;
                    _lastRenderCheck = TimeSpan.Zero;
                }   
            }
            
            return (desiredSize);
        }

        /// <summary>
        /// Updates the size of the framebuffer used internally.
        /// </summary>
        protected void UpdateFramebufferSize()
        {
            Size canvasDimension = m_imageContainer.RenderSize;

            // The logical canvas size is turned into device pixels first and then fitted into the
            // limit. Example: 800x600 at factor 1.5 gives 1200x900. With a 1024x1024 limit the
            // aspect 1.333 is at least 1, so the result is 1024x768.
            Dimension newFramebufferSize = LimitSize(AdaptToScaling(canvasDimension, m_imageContainer), CurrentRenderSizeLimit);

            lock (renderDimensionLock)
            {
                // A zero or negative result, such as a collapsed container, keeps the previous
                // framebuffer size.
                if (newFramebufferSize.X > 0 && newFramebufferSize.Y > 0)
                {
                    // This compares against the pixel size of the D3DImage actually shown, not the
                    // stored FramebufferDimension. A timer tick with no real change therefore
                    // costs only this comparison.
                    if (newFramebufferSize.X != _d3dImage.PixelWidth || newFramebufferSize.Y != _d3dImage.PixelHeight)
                    {
                        FramebufferDimension = newFramebufferSize;
                        _updateD3DRenderingRequired = true;
                        Logger.Debug("New FramebufferDimension " + FramebufferDimension);
                    }
                }
            }
        }

        /// <summary>Adapts to the scaling given by CompositionTarget.TransformToDevice used by the visual.</summary>
        /// <param name="size">The size possibly containing floating point coordinates.</param>
        /// <param name="scalingSource">The visual used for acquiring the scaling.</param>
        /// <returns>The Size containing a (hopefully) non-fraction transformation of the logical size.</returns>
        private Size AdaptToScaling(Size size, Visual scalingSource)
        {
            double dpiScalingFactor = 1.0;
            // A visual not connected to a presentation source has no device transform, so the
            // factor stays 1.0.
            PresentationSource source = PresentationSource.FromVisual(scalingSource);
            if (source != null)
            {
                Matrix m = source.CompositionTarget.TransformToDevice;
                // The factor is only taken from a uniform scale with no rotation or skew. Any
                // other device transform falls back to 1.0, so the framebuffer then matches the
                // logical size.
                if (m.M11 == m.M22 && m.M12 == 0 && m.M21 == 0)
                {
                    dpiScalingFactor = m.M11;
                }
            }

            return new Size(size.Width * dpiScalingFactor, size.Height * dpiScalingFactor);
        }

        /// <summary>
        /// Determines the size for the render target needed to convert the given desired size into the given limit.
        /// If the desiredSize does fit the limitSize, the desiredSize is returned.
        /// </summary>
        /// <param name="desiredSize">
        /// The desired size.
        /// </param>
        /// <param name="limitSize">
        /// The limit size.
        /// </param>
        /// <returns>
        /// The resulting limited size.
        /// </returns>
        internal Dimension LimitSize(Size desiredSize, Size limitSize)
        {
            int newWidth = (int)desiredSize.Width;
            int newHeight = (int)desiredSize.Height;
            // Truncation happens first, so a size within the limit is returned unchanged apart
            // from dropping fractions.
            if (desiredSize.Width > limitSize.Width || desiredSize.Height > limitSize.Height)
            {
                double aspectRatio = desiredSize.Width / desiredSize.Height;
                double limitAspectRatio = limitSize.Width / limitSize.Height;
                // The side that hits the limit first is pinned, and the other side follows from
                // the aspect ratio. Example: 5000x5000 (aspect 1) against 4096x2048 (aspect 2)
                // pins the height, giving 2048x2048.
                if (aspectRatio < limitAspectRatio)
                {
                    // Use height limit.
                    newHeight = (int)limitSize.Height;
                    newWidth = (int)(limitSize.Height * aspectRatio);
                    // Very narrow shapes would truncate to 0. For example, 1x10000 against
                    // 4096x4096 would give width 0.4096, so it is kept at 1.
                    newWidth = Math.Max(1, newWidth);
                }
                else
                {
                    // Use width limit.
                    newWidth = (int)limitSize.Width;
                    newHeight = (int)(limitSize.Width / aspectRatio);
                    // Example: 10000x1 against 4096x4096 gives height 0.4096, which is kept at 1
                    // instead of 0.
                    newHeight = Math.Max(1, newHeight);
                }
            }
            return new Dimension(newWidth, newHeight);
        }

        private void CheckShutdown()
        {
            // This reads the flag without renderLock. It rejects calls after shutdown but does not
            // block a shutdown that is in progress.
            if (_isShutdown)
            {
                Logger.ErrorFormat("Method called with shutdown render device instance: {0}", _instanceNo);
                throw new InvalidOperationException("Method called with shutdown render device instance " + _instanceNo);
            }
        }

        #endregion Protected Methods and Events

        #region Events

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Dependency property holding the value of the <see cref="CurrentCanvasDimension"/> property. 
        /// </summary>
        public static readonly DependencyProperty CurrentCanvasDimensionProperty =
            DependencyProperty.Register("CurrentCanvasDimension", typeof(Size), typeof(RenderDeviceWpfDX));

        /// <summary>
        /// Dependency property holding the value of the <see cref="Camera"/> property.
        /// </summary>
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(
            "Camera", 
            typeof(CompiledCamera), 
            typeof(SceneView), 
            new FrameworkPropertyMetadata(default(CompiledCamera), FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Private methods

        private void ParentImageSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Logger.DebugFormat("ParentImageSizeChanged: New Size {0}, setting CurrentCanvasDimension", e.NewSize);
            // The canvas dimension is kept in logical units. Scaling to device pixels happens only
            // in UpdateFramebufferSize.
            CurrentCanvasDimension = e.NewSize;
        }

        private void SizeTimerTick(object sender, EventArgs e)
        {
            {
                _updateFramebufferSizeRequired = true;
            }
        }

        /// <summary>Performs the rendering work when the render timer ticks.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RenderTimerTick(object sender, EventArgs e)
        {
            CompositionTargetRendering(sender, e);
        }

        #endregion Private methods

        #region Events

        protected virtual void OnCurrentCanvasDimensionChanged()
        {
        }

        #endregion
    }
}
