/*
 * Abstract base for one rendered view. It holds zoom, panning, scene extent, region of interest,
 * lights and scene models, and binds itself to a render device. The device's engine points back at
 * the scene, and the device's input events feed the InteractionController. It converts points
 * between canvas pixels, framebuffer pixels, projection space and patient space; derived scenes
 * supply the patient/projection step. CanvasResolution is recomputed whenever the extent, the zoom
 * or the device's canvas dimension changes. Position, ROI, zoom and pan requests are not applied
 * here but raised as events. A static weak list of all constructed scenes lets RenderVisibleScenes
 * draw every live one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools;
using log4net;
using VelnoLin.Tools.CppCliLib;


using VelnoLin.Tools.Domain.Core;

using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

using Range = Evvovik.Quatato.Utilities.Range;

namespace Evvovik.Quatato.Visualization
{
	public abstract class Scene : INotifyPropertyChanged, IDisposable
	{
		#region Fields (39) 

        /// <summary>
        /// One logger shared by every scene; the finalizer uses it to log which concrete scene type
        /// is being finalized.
        /// </summary>
        protected static readonly ILog Logger
           = LogManager.GetLogger(typeof(Scene));

        /// <summary>
        /// Every constructed scene is registered here through a weak reference. Entries whose
        /// Target has become null are pruned only when VisibleSceneList is read.
        /// </summary>
        private static readonly List<FenterixWeakReference<Scene>> _VisibleSceneList
            = new List<FenterixWeakReference<Scene>>();

        /// <summary>
        /// Kept in a field so that OnDisposeManaged can remove the same handler instance from the
        /// static RenderEngine event.
        /// </summary>
        private readonly WeakEventHandler<RenderingStateChangingEventArgs> _renderingStateHandler;

        /// <summary>
        /// Set once by Dispose(bool) so disposal runs a single time; the conversion methods that
        /// check it return NaN afterwards.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Moves the region of interest by the delta (canvas x and y, depth z) in the given state of the
        /// dragging interaction; a scene without a movable region ignores it.
        /// </summary>
        public virtual void RoiPositionDeltaFunction(Vector3D delta, InteractionStateEnum interactionState)
        {
        }

        protected Camera _camera;

        /// <summary>
        /// This class only exposes it through CameraStateHash; HashItems is one way to build such a
        /// value from camera parameters.
        /// </summary>
        protected int _cameraStateHash;

        internal InteractionController _Interaction;

        /// <summary>
        /// Null until RenderDevice is assigned and again after managed disposal; most conversion
        /// methods check it and return NaN when it is missing.
        /// </summary>
        protected IRenderDevice _renderDevice;

        internal RenderingController _Rendering;

        /// <summary>
        /// Backing store for SceneExtent; its Radius is the length that every resolution and zoom
        /// formula here scales.
        /// </summary>
        SceneExtent _sceneExtent;

        /// <summary>
        /// With the resolution formula below, 1.0 means the scene diameter spans exactly the
        /// shorter side of the canvas.
        /// </summary>
        protected double _zoomFactor = 1.0;

        /// <summary>
        /// Stays NaN until a device is attached and a resolution can be computed.
        /// </summary>
        private double _canvasResolution = double.NaN;

        /// <summary>
        /// Starts with a no-op handler, so the event can be raised even when nobody has subscribed;
        /// the other request events follow the same pattern.
        /// </summary>
        public event Action<Point3D> PositionRequest = 
            new Action<Point3D>((Point3D c) => { });

        public event Action<Point3D> RoiPositionRequest = 
            new Action<Point3D>((Point3D c) => { });

        public event Action<double, Point> ZoomAtRequest =
            new Action<double, Point>((double c, Point d) => { });

        public event Action<Vector> PanRequest =
            new Action<Vector>((Vector c) => { });

        /// <summary>
        /// Owned by the scene: OnDisposeManaged deactivates each model and then empties the list.
        /// </summary>
        List<SceneModelBase> _sceneModels = new List<SceneModelBase>();
		#endregion Fields 

		#region Constructors (2) 

        /// <summary>
        /// Both controllers are created here because the RenderDevice setter and OnDisposeManaged
        /// use them without null checks. The scene is registered in the visible list at the end.
        /// </summary>
        protected Scene()
        {
            Panning = new Vector(0, 0);

            _renderingStateHandler = new WeakEventHandler<RenderingStateChangingEventArgs>(OnRenderingStateChanged);
            // The static RenderEngine event serves all scenes; OnRenderingStateChanged filters out
            // notifications that belong to other scenes.
            RenderEngine.RenderingStateChanging += _renderingStateHandler;

            VisualElementScaling = 1.0;

            _Interaction = new InteractionController(this);
            _Rendering = new RenderingController(this);

            LightSources = new List<RenderLight>();

            _VisibleSceneList.Add(new FenterixWeakReference<Scene>(this));

            ToleranceMargin = 5;
            // The ZoomFactor setter does not consult this range.
            ZoomRange = Range.Of(0.0, 10.0);
        }

        /// <summary>
        /// On the finalizer path only OnDisposeUnmanaged runs, because managed members may already
        /// have been finalized.
        /// </summary>
        ~Scene()
        {
            Logger.Debug("dtor Scene:" + GetType());
            Dispose(false);
        }

		#endregion Constructors 

		#region Events (1) 

        public event PropertyChangedEventHandler PropertyChanged;

		#endregion Events 

		#region Properties (16) 

        /// <summary>
        /// The setter is private, so the list reference is fixed after construction while its
        /// contents stay mutable.
        /// </summary>
        public IList<RenderLight> LightSources
        {
            get;
            private set;
        }

        public virtual RegionOfInterest RegionOfInterest { get; set; }

        public virtual Vector Panning { get; set; }

        /// <summary>
        /// Based on the framebuffer dimension, unlike CanvasResolution, and throws without a
        /// device. For example, radius 100, zoom 2 and a framebuffer of 800x600 give 200/(2*600) ≈
        /// 0.167.
        /// </summary>
        public double Resolution
        {
            get
            {
                if (_renderDevice == null)
                {
                    throw new InvalidOperationException("Resolution: No RenderDevice");
                }

                var dim = _renderDevice.FramebufferDimension;
                return CalculateResolution(SceneExtent.Radius, ZoomFactor, dim.X, dim.Y);
            }
        }

        public double VisualElementScaling
        {
            get;
            set;
        }

        public double CanvasResolution
        {
            get
            {
                return _canvasResolution;
            }
            private set
            {
                // Equal values, as judged by AlmostEqual, return early, so PropertyChanged fires
                // only on an actual change.
                if (QuatatoFloatingPointExtensions.AlmostEqual(_canvasResolution, value))
                {
                    return;
                }

                _canvasResolution = value;

                RaisePropertyChanged("CanvasResolution");
            }
        }

        public SceneExtent SceneExtent
        {
            get
            {
                return _sceneExtent;
            }
            set
            {
                // An unchanged extent returns early, so no resolution recalculation or
                // notification happens.
                if (_sceneExtent.Equals(value))
                {
                    return;
                }

                _sceneExtent = value;

                // Update CanvasResolution
                CanvasResolution = CalculateCurrentCanvasResolution();

                RaisePropertyChanged("SceneExtent");
            }
        }

        /// <summary>
        /// Zoom factor for Visual
        /// </summary>
        /// <value>The zoom factor.</value>
        public double ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            set
            {
                // There is no equality check and no ZoomFactor notification; only a
                // CanvasResolution change, if any, is raised.
                _zoomFactor = value;
                CanvasResolution = CalculateCurrentCanvasResolution();
            }
        }

        public Evvovik.Quatato.Utilities.Range<double> ZoomRange { get; set; }

        /// <summary>
        /// By default, renderers and interactors are grouped under this scene's own controllers;
        /// derived scenes may redirect them.
        /// </summary>
        public virtual RendererGroupList DefaultRenderTargetGroup { get { return Rendering; } }

        public virtual InteractorGroup DefaultInteractorTargetGroup { get { return Interaction; } }

		#endregion Properties 

		#region Methods (63) 

        /// <summary>
        /// Standard dispose pattern: true from Dispose(), false from the finalizer.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    OnDisposeManaged();
                }

                OnDisposeUnmanaged();
                _disposed = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because both cleanup steps have just run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order: deactivate and drop the models, detach device input, dispose the interaction
        /// controller, release the device, then unsubscribe from RenderEngine.
        /// </summary>
        protected virtual void OnDisposeManaged()
        {
            foreach (var x in SceneModels)
            {
                x.Deactivate();
            }

            SceneModels.Clear();

            if (_renderDevice is IInteractionDevice)
            {
                ((IInteractionDevice)_renderDevice).InputEvent -= _Interaction.FilterAndQueueEvent;
                _Interaction.InteractionDevice = null;
            }

            _Interaction.Dispose();
            _Interaction = null;

            _renderDevice = null;

            RenderEngine.RenderingStateChanging -= _renderingStateHandler;
        }

        protected virtual void OnDisposeUnmanaged()
        {
        }



		#region INotifyPropertyChanged Members

	    /// <remarks>
	    /// Resolution in mm/px
	    /// </remarks>
	    protected virtual double CalculateCurrentCanvasResolution()
		{
            // Without a device, or after disposal, this yields NaN, and the CanvasResolution
            // setter then stores that NaN.
            if (_renderDevice == null || _disposed)
            {
                return double.NaN;
            }

            var canvasDim = _renderDevice.CurrentCanvasDimension;
		    return CalculateResolution(SceneExtent.Radius, ZoomFactor,
                                       canvasDim.Width, canvasDim.Height);
		}

        /// <summary>
        /// Same formula as the current canvas resolution, but it uses the canvas size recorded at
        /// render time.
        /// </summary>
        public double CalculateRendertimeCanvasResolution()
        {
            if (_renderDevice == null || _disposed)
            {
                return double.NaN;
            }

            var canvasDim = _renderDevice.RendertimeCanvasDimension;
            return CalculateResolution(SceneExtent.Radius, ZoomFactor,
                                       canvasDim.Width, canvasDim.Height);
        }

        /// <summary>
        /// Scene diameter divided by zoom times the shorter canvas side. Example: radius 150, zoom
        /// 1.5, 800x600 gives 300/(1.5*600) ≈ 0.333. A zero zoom or a zero dimension makes the
        /// double division infinite or NaN.
        /// </summary>
        public static double CalculateResolution(double sceneRadius, double zoomFactor,
                                                 double width, double height)
        {
            var min = Math.Min(width, height);

            return (sceneRadius * 2) / (zoomFactor * min);
        }

        /// <summary>
        /// Inverse of CalculateResolution, solved for zoom. Example: radius 150, resolution 1/3,
        /// 800x600 gives 300/(1/3*600) = 1.5.
        /// </summary>
        public static double CalculateZoomFactor(double sceneRadius, double resolution,
                                                 double width, double height)
        {
            var min = Math.Min(width, height);

            return (sceneRadius * 2) / (resolution * min);
        }


	    /// <summary>
	    /// calculate the zoom factor required to zoom to an supplied roi
	    /// and doing so such that it effectively takes up the entire screen
	    /// </summary>
	    public static double CalculateZoomToShowEntireROI(double roiAR, double canvasAR)
	    {
	        // The result never exceeds 1. Example: roiAR 2, canvasAR 1.5 gives min(2/1, 1.5/2) =
	        // 0.75. roiAR 0.5, canvasAR 1 gives min(0.5, 2) = 0.5.
	        return Math.Min(1, Math.Min(roiAR/Math.Min(1, canvasAR), Math.Max(1, canvasAR)/roiAR));
	    }

        


        /// <summary>
        /// Returns false only after disposal. Otherwise the pan is forwarded to PanRequest
        /// listeners; a device must be assigned, because its canvas dimension is read.
        /// </summary>
        public bool Pan(Vector pan)
        {
            if (_disposed)
            {
                return false;
            }


            var canvasDim = _renderDevice.CurrentCanvasDimension;

            var resX = (SceneExtent.Radius * 2) / (double)(ZoomFactor * canvasDim.Width);
            var resY = (SceneExtent.Radius * 2) / (double)(ZoomFactor * canvasDim.Height);

            var maxRes = Math.Max(resX, resY);

            PanRequest(pan);

            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Invoking with no subscribers would throw, so the event is checked for null first.
            if (PropertyChanged != null)
            {
                var pe = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, pe);
            }
        }

		#endregion

		#region Transform
        public virtual Point3D CanvasPixelToProjection(Point viewportCoord, double depth)
        {
            if (_renderDevice == null || _disposed)
            {
                // Every component is NaN, so callers chaining further conversions get NaN instead
                // of an exception.
                return new Point3D(double.NaN, double.NaN, double.NaN);
            }

            return _renderDevice.CanvasPixelToWorld(viewportCoord, _renderDevice.CurrentDimensions, depth);
        }

        public virtual Point3D CanvasPixelToProjection(Point viewportCoord)
        {
            // 0.5 is the depth used by every depthless overload in this region.
            return CanvasPixelToProjection(viewportCoord, 0.5);
        }

        public virtual Point CanvasPixelToFramebuffer(Point canvasPixelCoord)
        {
            if (_renderDevice == null || _disposed)
            {
                return new Point(double.NaN, double.NaN);
            }

            return _renderDevice.CanvasPixelToFramebuffer(canvasPixelCoord, _renderDevice.CurrentDimensions);
        }

        public virtual Point FramebufferToCanvasPixel(Point framebufferPixelCoord)
        {
            if (_renderDevice == null || _disposed)
            {
                return new Point(double.NaN, double.NaN);
            }

            return _renderDevice.FramebufferToCanvasPixel(framebufferPixelCoord, _renderDevice.CurrentDimensions);
        }

        public Point3D FramebufferToProjection(Point framebufferPixel)
        {
            return FramebufferToProjection(framebufferPixel, 0.5);
        }

        /// <summary>
        /// This has no device or disposal guard, so it needs a device whose Engine is available.
        /// </summary>
        public virtual Point3D FramebufferToProjection(Point framebufferPixel, double depth)
        {
            var wc = new Point3D(framebufferPixel.X, framebufferPixel.Y, depth);
            wc = _renderDevice.Engine.FramebufferToWorld(wc);

            return wc;
        }

        public Point ProjectionToCanvas(Point3D projectionCoord)
        {
            double depth;
            // The device is dereferenced here, before the guarded overload runs, so these
            // shortcuts need an assigned device.
            return ProjectionToCanvas(projectionCoord, _renderDevice.CurrentDimensions, out depth);
        }

        public Point ProjectionToCanvas(Point3D projectionCoord, RenderDeviceDimensions dims)
        {
            double depth;
            return ProjectionToCanvas(projectionCoord, dims, out depth);
        }

        public Point ProjectionToCanvas(Point3D projectionCoord, out double depth)
        {
            return ProjectionToCanvas(projectionCoord, _renderDevice.CurrentDimensions, out depth);
        }

        /// <summary>
        /// All ProjectionToCanvas overloads end here; depth receives the device's depth for the
        /// point, or NaN.
        /// </summary>
        public virtual Point ProjectionToCanvas(Point3D projectionCoord, RenderDeviceDimensions dims, out double depth)
        {
            if (_renderDevice == null || _disposed)
            {
                depth = double.NaN;
                return new Point(double.NaN, double.NaN);
            }

            return _renderDevice.WorldToCanvasPixel(projectionCoord, dims, out depth);
        }

        public virtual Point ProjectionToFramebuffer(Point3D projectionCoord)
        {
            if (_renderDevice == null || _disposed)
            {
                return new Point(double.NaN, double.NaN);
            }

            // The framebuffer depth (Z) is dropped; use the overload with the out parameter to
            // keep it.
            var pt = _renderDevice.Engine.WorldToFramebuffer(projectionCoord);
            return new Point(pt.X, pt.Y);
        }

        public virtual Point ProjectionToFramebuffer(Point3D projectionCoord, out double depth)
        {
            if (_renderDevice == null || _disposed)
            {
                depth = double.NaN;
                return new Point(double.NaN, double.NaN);
            }

            var pt = _renderDevice.Engine.WorldToFramebuffer(projectionCoord);
            
            depth = pt.Z;
            return new Point(pt.X, pt.Y);
        }

        public Point PatientToCanvas(Point3D worldCoord, out double depth)
        {
            // The derived scene first maps patient space to projection space; the device then maps
            // that to canvas pixels.
            return ProjectionToCanvas(PatientToProjection(worldCoord), out depth);
        }

        public Point PatientToCanvas(Point3D worldCoord, RenderDeviceDimensions dims)
        {
            return ProjectionToCanvas(PatientToProjection(worldCoord), dims);
        }

        public Point PatientToCanvas(Point3D worldCoord)
        {
            return ProjectionToCanvas(PatientToProjection(worldCoord));
        }

        public Point PatientToFramebuffer(Point3D worldCoord, out double depth)
        {
            return ProjectionToFramebuffer(PatientToProjection(worldCoord), out depth);
        }

        public Point PatientToFramebuffer(Point3D worldCoord)
        {
            return ProjectionToFramebuffer(PatientToProjection(worldCoord));
        }

        public Point3D CanvasToPatient(Point canvasCoord)
        {
            return CanvasToPatient(canvasCoord, 0.5);
        }

        public Point3D CanvasToPatient(Point canvasCoord, double depth)
        {
            // Reverse chain: canvas to projection at the given depth, then the derived scene's
            // projection-to-patient mapping. NaN from a missing device carries through.
            return ProjectionToPatient(CanvasPixelToProjection(canvasCoord, depth));
        }

        public Point3D FramebufferToPatient(Point canvasCoord)
        {
            return FramebufferToPatient(canvasCoord, 0.5);
        }

        public Point3D FramebufferToPatient(Point canvasCoord, double depth)
        {
            return ProjectionToPatient(FramebufferToProjection(canvasCoord, depth));
        }
		#endregion Transform

		/// <summary>
		/// Derived scenes define how patient coordinates relate to projection space; every Patient*
		/// and *ToPatient conversion above depends on this pair.
		/// </summary>
		public abstract Point3D PatientToProjection(Point3D worldCoord);
		public abstract Point3D ProjectionToPatient(Point3D projectionCoord);

        public abstract Ray GetRayFromCanvasPixel(Point canvasPoint);

        public void CalculateProjectedRoiBoundingBox(out Rect framebufferRect, out Rect canvasRect)
        {
            // Uses the device's current dimensions, so a device must be assigned.
            CalculateProjectedRoiBoundingBox(_renderDevice.CurrentDimensions, out framebufferRect, out canvasRect);
        }

        public void CalculateProjectedRoiBoundingBox(out Rect framebufferRect, out Rect canvasRect, Matrix3D worldToSliceTransform)
        {
            CalculateProjectedRoiBoundingBox(_renderDevice.CurrentDimensions, out framebufferRect, out canvasRect, worldToSliceTransform);
        }

        public virtual void CalculateProjectedRoiBoundingBox(RenderDeviceDimensions dim, out Rect framebufferRect, out Rect canvasRect)
        {
            // Identity is used when no slice transformation is involved.
            CalculateProjectedRoiBoundingBox(dim, out framebufferRect, out canvasRect, Matrix3D.Identity);
        }

        /// <summary>
        /// The region of interest's bounding boxes in the framebuffer and on the canvas; the scenes of a slice pass
        /// the transformation from the world into their slice.
        /// </summary>
        public virtual void CalculateProjectedRoiBoundingBox(RenderDeviceDimensions dim, out Rect framebufferRect, out Rect canvasRect, Matrix3D worldToSliceTransform)
        {
            framebufferRect = Rect.Empty;
            canvasRect = Rect.Empty;

            var cornerPoints = RegionOfInterest.GetCornerPoints().ToList();

            // Fewer than two corner points are treated as the region of interest not being set.
            if (cornerPoints.Count < 2)
            {
                throw new InvalidOperationException("Focus Roi is not set.");
            }

            // Select is lazy, so the corners are projected only when GetBoundingRect enumerates
            // them. Framebuffer points use the engine's current state; canvas points use the given
            // dimensions.
            var framebufferPointList = cornerPoints.Select(p => ProjectionToFramebuffer(p));
            var canvasPointList = cornerPoints.Select(p => ProjectionToCanvas(p, dim));

			framebufferRect = GeometryExtensions.GetBoundingRect(framebufferPointList);
            canvasRect = GeometryExtensions.GetBoundingRect(canvasPointList);
        }

        public int CameraStateHash 
        {
            get 
            {
                return _cameraStateHash;
            }
        }

        /// <summary>
        /// Only raises the request; moving the region is up to subscribers.
        /// </summary>
        public virtual void ChangeRoiPosition(Point3D roiPosition)
        {
            if (RoiPositionRequest != null)
            {
                RoiPositionRequest(roiPosition);
            }
        }

        public virtual void ChangePosition(Point3D position)
        {
            if (PositionRequest != null)
            {
                PositionRequest(position);
            }
        }

        /// <summary>
        /// Returns a snapshot of the live scenes and drops dead weak references along the way.
        /// </summary>
        public static List<Scene> VisibleSceneList
        {
            get
            {
                var list = new List<Scene>();
                List<FenterixWeakReference<Scene>> removeList = null;

                foreach (var fenterix in _VisibleSceneList)
                {
                    var scene = fenterix.Target;
                    if (scene != null)
                    {
                        list.Add(scene);
                    }
                    else
                    {
                        Console.WriteLine("Removing broken weak reference");
                        if (removeList == null)
                        {
                            removeList = new List<FenterixWeakReference<Scene>>();
                        }

                        removeList.Add(fenterix);
                    }
                }

                // Removal happens after the loop, because removing from the list during its
                // foreach would throw.
                if (removeList != null)
                {
                    removeList.ForEach(item => _VisibleSceneList.Remove(item));
                }

                return list;
            }
        }

        public InteractionController Interaction
        {
            get
            {
                return _Interaction;
            }
        }

        public List<SceneModelBase> SceneModels
        {
            get
            {
                return _sceneModels;
            }
        }

        public SelectionController Selection { get; set; }

        /// <summary>
        /// Default 5, set in the constructor; this class does not read it.
        /// </summary>
        public double ToleranceMargin { get; set; }

        public IRenderDevice RenderDevice
        {
            get
            {
                return _renderDevice;
            }
            set
            {
                // Rendering is disabled while the device is swapped and re-enabled at the end,
                // even when the new value is null.
                this.Rendering.Enabled = false;

                // The cast to object forces a reference comparison; re-assigning the same device
                // keeps its input hookup.
                if (_renderDevice != null && (object)_renderDevice != (object)value)
                {
                    if (_renderDevice is IInteractionDevice)
                    {
                        ((IInteractionDevice)_renderDevice).InputEvent -= _Interaction.FilterAndQueueEvent;
                        _Interaction.InteractionDevice = null;
                    }
                }

                _renderDevice = value;

                if (_renderDevice != null)
                {
                    // The engine must know its scene, because RenderingStateChanging events are
                    // matched back to scenes through e.Scene.
                    _renderDevice.Engine.Scene = this;
                    _Rendering.RenderDevice = _renderDevice;

                    _renderDevice.PropertyChanged += OnRenderDevicePropertyChanged;

                    if (value is IInteractionDevice)
                    {
                        _Interaction.InteractionDevice = (IInteractionDevice)value;
                        ((IInteractionDevice)value).InputEvent -= _Interaction.FilterAndQueueEvent;
                        ((IInteractionDevice)value).InputEvent += _Interaction.FilterAndQueueEvent;
                    }
                }

                this.Rendering.Enabled = true;
            }
        }




        protected virtual void OnRenderingStateChanged(object sender, RenderingStateChangingEventArgs e)
		{
            // Events for other scenes are ignored; the comparison is by reference.
            if (e.Scene == null || (object)e.Scene != (object)this)
            {
                return;
            }

            // Only the Finished state is handled; other rendering states are ignored.
            if (e.State == RenderingStateChangingEventArgs.RenderingState.Finished)
            {
                OnFinishedRenderingInternal(e.LogicalTime);
            }
		}

        void OnFinishedRenderingInternal(TimeSpan logicalTime)
        {
            OnFinishedRenderingOverride(logicalTime);
        }

        /// <summary>
        /// Hook for derived scenes, called with the logical time of the finished render.
        /// </summary>
        protected virtual void OnFinishedRenderingOverride(TimeSpan logicalTime)
        {
        }

        void OnRenderDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the canvas size affects CanvasResolution; other device properties
            // are ignored.
            if (e.PropertyName.Equals("CurrentCanvasDimension"))
            {
                CanvasResolution = CalculateCurrentCanvasResolution();
            }
        }

        protected internal RenderingController Rendering
        {
            get
            {
                return _Rendering;
            }
        }

		#endregion Properties 

        #region Rendering, Input

        /// <summary>
        /// Works on a snapshot, so scenes collected meanwhile are skipped. Scenes with rendering
        /// disabled or without a device return without drawing.
        /// </summary>
        public static void RenderVisibleScenes()
        {
            foreach (var scene in VisibleSceneList)
            {
                scene.RenderScene();
            }
        }

        public void ForceSynchronousProjectionImageGeneration()
        {
            foreach (var m in SceneModels)
            {
                // Sets the flag on every model currently in the scene; models added later are not
                // affected.
                m.ForceSynchronousProjectionImageGeneration = true;
            }
        }

        public void ForceProjectionImageGeneration()
        {
            foreach (var m in SceneModels)
            {
                m.ForceProjectionImageGeneration = true;
            }
        }

        public TimeSpan RenderScene()
        {
            if (this.Rendering.Enabled && _renderDevice != null)
            {
                return _renderDevice.Render();
            }

            // TimeSpan.MinValue marks that nothing was rendered.
            return TimeSpan.MinValue;
        }

        public override string ToString()
        {
            // Resolution throws without a device, so each device-based value falls back to NaN or
            // an empty size.
            return string.Format("Scene (Panning:{0}, Resolution:{1}, CanvasResolution:{2}, SceneRadius:{3}, ZoomFactor:{4}), CurrentCanvasDimension:{5}, RendertimeCanvasDimension:{6}, FrameBufferDimension:{7}",
                Panning, RenderDevice != null ? Resolution : double.NaN, CanvasResolution, SceneExtent.Radius, ZoomFactor, RenderDevice != null ? RenderDevice.CurrentCanvasDimension : Size.Empty, RenderDevice != null ? RenderDevice.RendertimeCanvasDimension : Size.Empty, RenderDevice != null ? RenderDevice.FramebufferDimension : new Dimension(0, 0));
        }
        #endregion Rendering, Input

        public void BoundedZoom(double zoomFactor)
        {
            // Zooms about the canvas centre; an 800x600 canvas gives the focus (400,300). This
            // class only raises the request and applies no bound itself.
            this.ZoomAtRequest(zoomFactor, new Point(this.RenderDevice.CurrentCanvasDimension.Width/2, this.RenderDevice.CurrentCanvasDimension.Height/2));
        }

        public void BoundedZoomAt(double zoomFactor, Point zoomFocus)
        {
            this.ZoomAtRequest(zoomFactor, zoomFocus);
        }

        /// <summary>
        /// The base version simply pans; derived scenes may restrict the delta first.
        /// </summary>
        public virtual void BoundedPan(Vector delta)
        {

            Pan(delta);
        }

        /// <summary>
        /// Whether the canvas position lies within the region of interest's bounding box on the canvas.
        /// </summary>
        public virtual bool IsPointInsideROI(Point canvasPosition)
        {
            // Throws if the region has fewer than two corner points. Rect.Contains counts points
            // on the edge as inside.
            CalculateProjectedRoiBoundingBox(out _, out var canvasRect);
            return canvasRect.Contains(canvasPosition);
        }

        /// <summary>
        /// The canvas position kept within the region of interest; the base scene does not restrict it.
        /// </summary>
        public virtual Point ClipCanvasPositionToROI(Point canvasPosition)
        {
            return canvasPosition;
        }

        /// <summary>
        /// The canvas position moved to the nearest point within the bounds (unchanged for empty bounds).
        /// </summary>
        protected Point ClampCanvasPosition(Point canvasPosition, Rect bounds)
        {
            // Rect.Empty has infinite, inverted bounds, so clamping against it would give
            // meaningless coordinates.
            if (bounds.IsEmpty)
                return canvasPosition;

            // Each axis is clamped independently. Example: (120,-5) inside bounds (0,0,100,50)
            // becomes (100,0).
            return new Point(Math.Min(Math.Max(canvasPosition.X, bounds.Left), bounds.Right),
                             Math.Min(Math.Max(canvasPosition.Y, bounds.Top), bounds.Bottom));
        }

        /// <summary>
        /// Where the reference point of an overlay with the given bounds ends up when it is moved by the offset
        /// and kept within the region of interest; the base scene does not restrict it.
        /// </summary>
        public virtual Point ClipCanvasBoundingBoxToROI(Point ref2D, Vector offset, Rect objectBoundsAabb)
        {
            // The base scene just applies the offset and ignores the bounds.
            return ref2D + offset;
        }

        /// <summary>
        /// Rotates the scene's view about an axis in the given state of the rotating interaction; a scene that
        /// cannot rotate ignores it.
        /// </summary>
        public virtual void RotateAroundAxis(AxisRotation axisRotation)
        {
        }

        /// <summary>
        /// Order-sensitive hash. A null array gives 0, an empty array gives 17, and null items
        /// count as 0. Example: items 1 and 2 give 17*23+1 = 392, then 392*23+2 = 9018.
        /// </summary>
        public static int HashItems(params object[] items)
        {
            if (items == null)
            {
                return 0;
            }

            // Overflow wraps around instead of throwing, which a hash can tolerate.
            unchecked
            {
                int hash = 17;

                foreach (var item in items)
                {
                    hash = hash * 23 + (item != null ? item.GetHashCode() : 0);
                }

                return hash;
            }
        }
    }
}
