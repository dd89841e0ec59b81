/*
 * Renders a Scene onto an IRenderDevice and coordinates the threads that use the engine. A caller
 * first takes a lock token from GetExclusiveAccess and then calls RenderCore. RenderCore runs
 * camera and scene setup on the UI dispatcher, then draws on the calling thread under a device
 * lock shared by all instances. While the UI thread waits for the engine lock, the lock holder
 * passes UI work to it through a job slot and two events instead of the dispatcher queue.
 * Subclasses supply the device-specific begin and finish steps and the drawing primitives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Threading;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Rendering;
using log4net;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Visualization;
using Point = System.Windows.Media.Media3D.Point3D;
using Vector = System.Windows.Media.Media3D.Vector3D;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
  public abstract class RenderEngine : IDisposable
  {
    public enum InitializationState
    {
      Uninitialized,
      Initialized,
      Failed
    }

    public delegate void RenderThreadExceptionHandler(RenderEngine engine, Exception ex);

    private static readonly ILog Logger = LogManager.GetLogger(typeof(RenderEngine));

    /// <summary>
    /// Static, so RenderCoreExecute draws under one lock shared by every RenderEngine instance.
    /// </summary>
    private static readonly object _directXDeviceLock = new object();

    /// <summary>
    /// Guards _renderTimeRenderState: the struct has several fields, and unlocked reads could mix
    /// the values of two writes.
    /// </summary>
    private readonly object renderStateLock = new object();

    public static RenderThreadExceptionHandler RenderThreadExceptionRaised;
    
    /// <summary>
    /// _engineLock is the lock that tokens hold. The UI thread waits on _coordinationLock, which is
    /// pulsed when a token is disposed or a UI job is posted.
    /// </summary>
    private readonly object _engineLock = new object();
    private readonly object _coordinationLock = new object();

    /// <summary>
    /// True while the UI thread is acquiring in GetExclusiveAccess. Other threads then wait before
    /// entering, and lock holders send UI work through _jobForUiThread.
    /// </summary>
    private bool _uiThreadWantsExclusiveAccess = false;
    private readonly object _uiThreadWantsExclusiveAccessLock = new object();
    
    /// <summary>
    /// Wraps a callback so that the waiting UI thread can run it and the posting thread can read
    /// back Result.
    /// </summary>
    private sealed class Job
    {
      private readonly Func<object> del;
      public object Result { get; private set; }

      public Job(Func<object> del)
      {
        this.del = del;
      }

      public void Execute()
      {
        Result = this.del.Invoke();
      }
    }

    /// <summary>
    /// Holds one job for the UI thread. _uiJobDone tells the poster the job has run; _uiJobCleared
    /// tells the UI thread the poster has taken the result and emptied the slot.
    /// </summary>
    private Job _jobForUiThread = null;
    private readonly object _jobForUiThreadLock = new object();
    private readonly AutoResetEvent _uiJobCleared = new AutoResetEvent(false);
    private readonly AutoResetEvent _uiJobDone = new AutoResetEvent(false);


    /// <summary>
    /// Returned when the UI thread asks for access while its own earlier request is still pending.
    /// It reports the lock as taken and releases nothing, so the outer token still owns the lock.
    /// </summary>
    private sealed class ReentrancyLockToken : IRenderEngineLock
    {
      public bool LockTaken
      {
        get { return true; }
      }

      ~ReentrancyLockToken()
      {
        Dispose();
      }

      public void Dispose()
      {
        // Nothing to do
      }
    }

    /// <summary>
    /// Enters the engine lock through Monitor. Dispose exits the lock if it was taken and always
    /// pulses the coordination lock, so a UI thread waiting in GetExclusiveAccess tries again.
    /// </summary>
    private sealed class MonitorLockToken : IRenderEngineLock
    {
      private readonly object _lockObject;
      private readonly object _pulseLockObject;
      private bool _lockTaken;
      private bool _disposed;

      public bool LockTaken { get { return _lockTaken; } }

      public MonitorLockToken(object lockObject, object pulseLockObject)
      {
        if (lockObject == null || pulseLockObject == null)
          throw new NullReferenceException();
        
        _lockObject = lockObject;
        _pulseLockObject = pulseLockObject;
      }

      ~MonitorLockToken()
      {
        Dispose();
      }

      public void Dispose()
      {
        if (!_disposed)
        {
          if (_lockTaken)
          {
            // Monitor.Exit throws SynchronizationLockException when the current thread does not
            // own the lock, as when the finalizer runs Dispose; the exception is logged and not
            // rethrown.
            try
            {
              Monitor.Exit(_lockObject);
            } catch(SynchronizationLockException ex)
            {
              Logger.Warn("Exception during lock release: ", ex);
            }
          }
          
          lock(_pulseLockObject)
            Monitor.Pulse(_pulseLockObject);


          GC.SuppressFinalize(this);
          _disposed = true;
        }
      }

      public IRenderEngineLock Enter()
      {
        if (_lockTaken)
          throw new InvalidOperationException("Lock is already taken.");

        // The ref overload sets _lockTaken only if the lock was really acquired, which tells
        // Dispose whether to exit.
        Monitor.Enter(_lockObject, ref _lockTaken);
        return this;
      }

      public IRenderEngineLock TryEnter()
      {
        if (_lockTaken)
          throw new InvalidOperationException("Lock is already taken.");

        // Does not block; the token is returned either way, so callers must check LockTaken.
        Monitor.TryEnter(_lockObject, ref _lockTaken);
        return this;
      }
    }
    
    
    protected readonly int InstanceNo;
    protected IRenderDevice m_Device;
    protected Scene m_Scene;
    private static int _instanceCount = 0;

    private static bool _filterInputEvents = false;

    /// <summary>
    /// Captures the dispatcher of the thread that initializes the static fields. UI jobs go to this
    /// dispatcher, while GetExclusiveAccess checks the device's dispatcher instead.
    /// </summary>
    private static readonly Dispatcher UIDispatcher = Dispatcher.CurrentDispatcher;
    private RenderEngineState _renderTimeRenderState;
    private InitializationState _state;
    private bool _disposed;
    private readonly Stopwatch _stopWatch;

    /// <summary>
    /// Stores the pending idle notification so that no more than one is queued at a time.
    /// </summary>
    private static DispatcherOperation _lastIdleNotifyOperation = null;
    private static object _lastIdleNotifyOperationLock = new object();

    public struct RenderEngineState
    {
      public readonly Dimension FramebufferDimension;
      public readonly double SceneResolution;       // Pixel per scene unit (meter)
      public readonly System.Windows.Vector ScenePanning;          // Screen pixel offset
      public readonly double SceneZoomFactor;       // multiplyer for given SceneResolution
      public readonly int CameraStateHash;          // scene.Camera.GetHashCode

      public RenderEngineState(Dimension fbDim, double fbRes, System.Windows.Vector sPanning, double sZoom, int cameraStateHash)
      {
        FramebufferDimension = fbDim;
        SceneResolution = fbRes;
        ScenePanning = sPanning;
        SceneZoomFactor = sZoom;
        CameraStateHash = cameraStateHash;
      }
    }

    public static bool FilterInputEvents { get { return _filterInputEvents; } set { _filterInputEvents = value; } }

    public Scene Scene
    {
      get { return m_Scene; }
      internal set
      {
        m_Scene = value;
        if (SceneChangedEvent != null)
          SceneChangedEvent(this, EventArgs.Empty);
      }
    }

    public IRenderDevice Device { get { return m_Device; } }

    public InitializationState State { get { return _state; } }

    public bool DisplayFrametime { get; set; }

    public TimeSpan LastFrametime { get; private set; }

    public RenderEngine.RenderEngineState CurrentEngineSetup
    {
      get { 
        lock(this.renderStateLock)
          return _renderTimeRenderState;}
      protected set { 
        lock(this.renderStateLock)
          _renderTimeRenderState = value;
      }
    }

    protected RenderEngine(IRenderDevice device)
    {
      // Instance numbers start at 1 and stay unique across threads; here they tag log messages.
      InstanceNo = Interlocked.Increment(ref _instanceCount);

      m_Device = device;
      _stopWatch = new Stopwatch();

      Logger.DebugFormat("Instance {0}: ctor completed", InstanceNo);
    }

    ~RenderEngine()
    {
      Logger.DebugFormat("Instance {0}: Dtor called", InstanceNo);
      // Even from the finalizer, Dispose(false) runs Deinitialize, and with it OnDeinitialize, on
      // the finalizer thread.
      Dispose(false);
    }

    public void Initialize()
    {
      // Runs only from Uninitialized. A Failed engine ignores further calls until Deinitialize
      // resets it.
      if (_state != InitializationState.Uninitialized)
        return;

      try
      {
        OnInitialize();
      }
      catch (Exception)
      {
        _state = InitializationState.Failed;
        throw;
      }
      
      _state = InitializationState.Initialized;
    }

    public void Deinitialize()
    {
      Logger.Debug("Deinitialize() called");
      if (_state == InitializationState.Uninitialized)
        return;

      // OnDeinitialize runs only for an engine that initialized successfully; a Failed engine is
      // just reset. Errors are logged and swallowed, so Dispose can continue.
      if (_state == InitializationState.Initialized)
      {
        try
        {
          OnDeinitialize();
        }
        catch (Exception ex)
        {
          Logger.Error("Failunre on deinitialization", ex);
        }
      }

      _state = InitializationState.Uninitialized;
    }

    public abstract void Render();

    public bool IsInfrastructureReady()
    {
      return (m_Scene != null && m_Device != null);
    }

    public IRenderEngineLock GetExclusiveAccess()
    {
      var lockToken = new MonitorLockToken(_engineLock, _coordinationLock);
      // On the device's UI thread the request is announced first. Workers then stop competing for
      // the lock, and the current lock holder can still get UI work done.
      if (m_Device.Dispatcher.CheckAccess()) // UI THREAD ONLY COMPARE
      {
        lock(_uiThreadWantsExclusiveAccessLock)
        {
          // A second request from the UI thread while the first is pending gets a no-op token
          // instead of deadlocking on itself.
          if (_uiThreadWantsExclusiveAccess)
            return new ReentrancyLockToken();

          _uiThreadWantsExclusiveAccess = true;
        }

        while(true)
        {
          Job jobToDo;
          lock(_coordinationLock)
          {
            while(true)
            {
              // A lock holder needs UI work and cannot release the lock until that work is done,
              // so the job runs before the next try.
              if (_jobForUiThread != null)
              {
                jobToDo = _jobForUiThread;
                break;
              }

              // TryEnter never blocks, so the UI thread stays free to run posted jobs. hasEntered
              // is the same object as lockToken.
              var hasEntered = lockToken.TryEnter();
              if (lockToken.LockTaken)
              {
                lock (this._uiThreadWantsExclusiveAccessLock)
                {
                  this._uiThreadWantsExclusiveAccess = false;
                  // Wakes the worker threads waiting in the else branch.
                  Monitor.Pulse(this._uiThreadWantsExclusiveAccessLock);
                }

                return hasEntered;
              }
              // Releases _coordinationLock while waiting; a token's Dispose or a newly posted job
              // wakes the thread.
              Monitor.Wait(_coordinationLock);
            }
          }

          // Runs outside _coordinationLock, then waits until the poster has read the result and
          // cleared the slot before looking for work again.
          jobToDo.Execute();
          this._uiJobDone.Set();
          this._uiJobCleared.WaitOne();
        }
      }
      else
      {
        lock(_uiThreadWantsExclusiveAccessLock)
        {
          // Worker threads yield to a pending UI request, then block until the lock is free.
          while(_uiThreadWantsExclusiveAccess)
            Monitor.Wait(_uiThreadWantsExclusiveAccessLock);
        }

        return lockToken.Enter();
      }
    }

    
    protected void UiInvokeDuringExclusiveAccess(IRenderEngineLock engineLockToken, Action jobToDo)
    {
      this.UiInvokeDuringExclusiveAccess<object>(engineLockToken, () =>
        {
          jobToDo();
          return null;
        });
    }

    /// <summary>
    /// Requires the caller to hold the engine lock. Returns jobToDo's result from the UI
    /// dispatcher, or default(T) if the dispatcher operation was aborted.
    /// </summary>
    protected T UiInvokeDuringExclusiveAccess<T>(IRenderEngineLock engineLockToken, Func<T> jobToDo)
    {
      engineLockToken.AssertLockIsTaken("UiInvokeDuringExclusiveAccess");

      Dispatcher dispatcher = RenderEngine.UIDispatcher;

      if (dispatcher.CheckAccess()) {
        return jobToDo();
      }
      
      DispatcherOperation dispatcherOperation = null;
      do
      {
        bool wantExclusiveAcces;
        lock(this._uiThreadWantsExclusiveAccessLock)
          wantExclusiveAcces = this._uiThreadWantsExclusiveAccess;

        // The UI thread is blocked in GetExclusiveAccess and is not serving the dispatcher queue,
        // so the job goes through the slot instead. Any queued operation is aborted first so that
        // it does not also run from the queue.
        if (wantExclusiveAcces)
        {
          if (dispatcherOperation != null)
            dispatcherOperation.Abort();

          lock(this._coordinationLock)
          {
            this._jobForUiThread = new Job(() => jobToDo());
            Monitor.Pulse(this._coordinationLock);
          }

          // Waits until the UI thread has run the job, takes the result and empties the slot under
          // the lock, then releases the UI thread.
          _uiJobDone.WaitOne();

          object ret;
          lock(_coordinationLock)
          {
              ret = _jobForUiThread.Result;
              _jobForUiThread = null;
          }

          _uiJobCleared.Set();
          return (T)ret;
        }
        
        // The job is queued only once; the loop checks every 5 ms so that a UI request made in the
        // meantime is noticed.
        if (dispatcherOperation == null)
          dispatcherOperation = dispatcher.BeginInvoke(jobToDo);
      } while (dispatcherOperation.Wait(TimeSpan.FromMilliseconds(5)) != DispatcherOperationStatus.Completed &&
               dispatcherOperation.Status != DispatcherOperationStatus.Aborted);

      // An operation aborted elsewhere gives default(T). For RenderCore's setup that is false, so
      // the frame is skipped.
      if (dispatcherOperation.Status == DispatcherOperationStatus.Aborted)
        return default(T);

      return (T)dispatcherOperation.Result;

    }
    
    public void NotifyRenderingStateChangingDuringExclusiveAccess(
      IRenderEngineLock engineLockToken, RenderingStateChangingEventArgs.RenderingState upcomingState, Scene scene, TimeSpan time)
    {
      this.UiInvokeDuringExclusiveAccess(engineLockToken, () =>
        NotifyRenderingStateChanging(
          new RenderingStateChangingEventArgs(upcomingState, scene, time)));
    }

    public static void StaticNotifyRenderingStateIdle()
    {
      // Posts a new notification only when none is pending, so repeated calls are merged. Send is
      // the highest dispatcher priority.
      lock(RenderEngine._lastIdleNotifyOperationLock)
      {
        if (RenderEngine._lastIdleNotifyOperation == null ||
            RenderEngine._lastIdleNotifyOperation.Status == DispatcherOperationStatus.Completed ||
            RenderEngine._lastIdleNotifyOperation.Status == DispatcherOperationStatus.Aborted)
        {
          RenderEngine._lastIdleNotifyOperation = RenderEngine.UIDispatcher.BeginInvoke(
            new Action(() => RenderEngine.NotifyRenderingStateChanging(  // has to run on UI thread
              new RenderingStateChangingEventArgs(RenderingStateChangingEventArgs.RenderingState.Idle, null, TimeSpan.MinValue))),
            DispatcherPriority.Send);
        }
      }
    }

    /// <summary>
    /// Drawing runs on the calling thread only after setup on the UI dispatcher returns true.
    /// updateImageBuffer false means offscreen, which skips camera setup.
    /// </summary>
    public void RenderCore(IRenderEngineLock lockToken, bool updateImageBuffer)
    {
      lockToken.AssertLockIsTaken("RenderCore");

      if (!this.UiInvokeDuringExclusiveAccess(lockToken, () => RenderCoreInit(lockToken, !updateImageBuffer)))
        return;

      RenderCoreExecute(lockToken, updateImageBuffer);
    }

    private bool RenderCoreInit(IRenderEngineLock lockToken, bool HACKoffscreen)
    {
      if (_state != InitializationState.Initialized)
        return false;
      
      if (m_Scene == null)
        return false;

      if (!HACKoffscreen)
        OnSetupCamera(lockToken, m_Device.Camera);

      m_Scene.Rendering.Initialize();

      return true;
    }

    private void RenderCoreExecute(IRenderEngineLock engineLockToken, bool updateImageBuffer)
    {
      if (_state != InitializationState.Initialized)
        return;

      if (m_Scene == null)
        return;

      lock (_directXDeviceLock)
      {
        // The time until BeginRendering returns is reported as preparation time. The total covers
        // scene rendering but not Finish.
        _stopWatch.Restart();

        // If the subclass declines to begin, the frame ends here, and LastFrametime, Finish and
        // PostFinishRendering are all skipped.
        if (!BeginRendering(engineLockToken, !updateImageBuffer))
          return;

        double prepTime = _stopWatch.Elapsed.TotalMilliseconds;
        m_Scene.Rendering.Render();

        _stopWatch.Stop();
        LastFrametime = _stopWatch.Elapsed;

        // For example, 20 ms in total with 4 ms of preparation prints "20.0 ms (4.0)   50.0 fps"
        // at y 585 when the framebuffer's Y dimension is 600.
        if (DisplayFrametime)
        {
          double totalMs = _stopWatch.Elapsed.TotalMilliseconds;
          double y = m_Device.FramebufferDimension.Y - 15d;
          RenderText((totalMs).ToString("###0.0 ms ") + ((prepTime).ToString("(###0.0)   ")) + ((1000d / totalMs).ToString("###0.0 fps")), new System.Windows.Point(10d, y));
        }

        m_Scene.Rendering.Finish();
        FinishRendering(engineLockToken);
      }

      // Runs after the static device lock is released, so other engines can start drawing.
      PostFinishRendering(engineLockToken, updateImageBuffer); // != HACKoffscreen
    }

    protected abstract bool BeginRendering(IRenderEngineLock engineLockToken, bool offscreen);
    protected abstract void FinishRendering(IRenderEngineLock engineLockToken);
    protected abstract void PostFinishRendering(IRenderEngineLock engineLockToken, bool updateImageBuffer);

    protected abstract void OnDeinitialize();
    protected abstract void OnInitialize();

    public abstract BitmapSource RenderToBitmapSource(IRenderEngineLock lockToken, System.Windows.Vector screenOffset);
    public abstract Texture2D CreateTexture2D();
    public abstract void SetAsyncRendering(bool state);
    public abstract void SynchronizeNextRenderPass();

    public abstract Point FramebufferToWorld(Point viewportCoord);
    public abstract Point WorldToFramebuffer(Point worldCoord);

    // Render
    public abstract void OnSetupCamera(IRenderEngineLock lockToken, CompiledCamera camera);

    // Rendering-functions
    public abstract void RenderFilledCircle(Point center, Pen pen);
    public abstract void RenderFilledQuadrangle(Point center, Pen pen);
    public abstract void RenderScreenFilledQuadrangle(Point center, Pen pen);

    public abstract void RenderLine(Point start, Point end, Pen pen);
    public abstract void RenderLine(System.Windows.Point start, System.Windows.Point end, Pen pen);
    
    /// <summary>
    /// Uses the identity transform, so the lineset's coordinates are taken as world coordinates.
    /// </summary>
    public void RenderLineSet(LineSetCLI lineset, Pen pen)
    {
      RenderLineSet(lineset, pen, Matrix3D.Identity);
    }

    public abstract void RenderLineSet(LineSetCLI lineset, Pen pen, Matrix3D modelToWorld);
    public abstract void RenderPolygon(PolygonCliFloat polygon, Pen pen, Matrix3D modelToWorld, RenderModes3D renderMode);
    public abstract void RenderLines(IList<Point> points, LineRenderMode mode, Pen pen);

    public abstract void RenderLines(IList<System.Windows.Point> points, LineRenderMode mode, Pen pen);

    /// <summary>
    /// Draws white Helvetica at size 10 with a default Matrix3D.
    /// </summary>
    public void RenderText(string text, System.Windows.Point pos)
    {
      RenderText(text, pos, new Typeface("Helvetica"), 10, new ArgbColor(Colors.White), new Matrix3D());
    }
    public abstract void RenderText(String text, System.Windows.Point pos, Typeface typeface, double size, ArgbColor color);
    public abstract void RenderText(String text, System.Windows.Point pos, Typeface typeface, Double size, ArgbColor color, Matrix3D transformation);

    public abstract void RenderTexture2D(Texture2D texture, Point p, Vector u, Vector v);
    public abstract void RenderTexture2D(Texture2D texture, Point p, Vector u, Vector v, TextureFilterType magInterpolation, TextureFilterType minInterpolation, TextureFilterType mipInterpolation);

    public abstract int GetMaxSupportedTextureWidth();
    public abstract int GetMaxSupportedTextureHeight();

    public abstract void PrepareForApplicationShutdown();


    #region IDisposable

    public void Dispose()
    {
      Logger.DebugFormat("Instance {0}: Dispose() called", InstanceNo);
      if (_disposed)
        return;

      Dispose(true);
      GC.SuppressFinalize(this);
    }

    
    /// <summary>
    /// The managed path disposes the scene's rendering and drops the device; Deinitialize runs on
    /// both paths. The flag makes later calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposeManaged)
    {
      Logger.DebugFormat("Instance {0}: Dispose({1}) called.", InstanceNo, disposeManaged);
      if (_disposed)
        return;

      _disposed = true;

      if (disposeManaged)
      {
        if (m_Scene != null && m_Scene.Rendering != null)
          m_Scene.Rendering.Dispose();

        m_Device = null;
      }

      Deinitialize();
    }
    
    public event EventHandler SceneChangedEvent;
    #endregion

    public static event EventHandler<RenderingStateChangingEventArgs> RenderingStateChanging;

    /// <summary>
    /// Copies the handler first, so an unsubscribe on another thread between the check and the call
    /// cannot cause a null call. The sender is null because the event is static.
    /// </summary>
    private static void NotifyRenderingStateChanging(RenderingStateChangingEventArgs e)
    {
      EventHandler<RenderingStateChangingEventArgs> handler = RenderingStateChanging;
      if (handler != null) handler(null, e);
    }
  }
}
