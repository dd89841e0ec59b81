using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Utilities;


namespace Evvovik.Quatato.Visualization.DX
{
    using Evvovik.Quatato;
    using Evvovik.Quatato.Visualization.Rendering;
    using System.Threading;
    using System.Collections.Concurrent;

    public class RenderEngineLoopDX : IDisposable
    {
        #region Logging
        protected static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(RenderEngineLoopDX));

        /// <summary>
        /// Provides access to the logging facility for library implementers.
        /// </summary>
        protected static log4net.ILog Logger
        {
            get { return s_Logger; }
        }
        #endregion // Logging

        #region Render thread

        private Thread m_RenderThread = null;

        /// <summary>
        /// Signals the render thread to shutdown.
        /// </summary>
        private bool IsShutdownRequested
        {
            get;
            set;
        }

        /// <summary>
        /// Use to suspend or resume the internal render loop. A suspended render loop consumes almost
        /// no CPU time.
        /// </summary>
        private bool IsRenderingSuspended
        {
            get;
            set;
        }

        /// <summary>
        /// Not readonly, because PrepareForApplicationShutdown swaps in a fresh empty queue to drop
        /// pending work.
        /// </summary>
        private ConcurrentQueue<QuatatoStrongBox<RenderEngine>> m_RenderQueue;
        private readonly AutoResetEvent m_RenderEvent;
        /// <summary>
        /// This lock only guards the reads and writes of _engineCurrentlyUsedInRenderLoop; it is
        /// never held while a frame renders.
        /// </summary>
        private readonly object _engineCurrentlyUsedInRenderLoopLock = new object();
        private RenderEngine _engineCurrentlyUsedInRenderLoop = null;
        #endregion // Render thread





        public RenderEngineLoopDX()
        {
            IsRenderingSuspended = false;
            IsShutdownRequested = false;
            m_RenderQueue = new ConcurrentQueue<QuatatoStrongBox<RenderEngine>>();
            m_RenderEvent = new AutoResetEvent(false);
            m_RenderThread = null;
        }

        private void DisposeManaged()
        {
        }

        private void DisposeUnmanaged()
        {
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Enqueue(RenderEngine engine)
        {
            if (IsShutdownRequested)
            {
                // engine.Scene is read for the log entry, so a null engine throws here.
                string sceneToString = engine.Scene.ToString();
                s_Logger.DebugFormat("Discarding '{0}' because a loop shutdown was requested.", sceneToString);
                return false;
            }

            #region Guard: Enqueue RenderEngine only once 
            // Checks against a snapshot; another thread can still enqueue the same engine between
            // this check and the Enqueue below.
            var queuedEngines = m_RenderQueue.ToArray();
            foreach (QuatatoStrongBox<RenderEngine> element in queuedEngines.Where(element => element.Value == engine))
            {
                string sceneToString = engine.Scene.ToString();
                s_Logger.DebugFormat("Discarding '{0}' which is already in renderqueue ({1} elements).", sceneToString, m_RenderQueue.Count);
                return false;
            }
            #endregion // Guard

            var rs = new QuatatoStrongBox<RenderEngine>(engine);
            m_RenderQueue.Enqueue(rs);
            // Wakes the render thread before its 16 ms timeout runs out.
            m_RenderEvent.Set();
            return true;
         }



        /// <summary>
        /// Guarantees that the internal render thread has started. This has no influence on
        /// suspended render of the engine at this time.
        /// </summary>
        public void Startup()
        {
            if (m_RenderThread == null)
            {
                try
                {
                    // Names the calling thread only when it has no name yet; a name can be set
                    // only once, hence the catch.
                    if (Thread.CurrentThread.Name == null)
                    {
                        Thread.CurrentThread.Name = "UI";
                    }
                }
                catch (InvalidOperationException)
                {
                    // the thread name has already been assigned
                }
                s_Logger.Debug("RenderLoop startup.");
                IsShutdownRequested = false;
                // The thread runs in STA, and the creating thread's dispatcher is passed to
                // RenderLoop as its argument.
                m_RenderThread = new Thread(new ParameterizedThreadStart(RenderLoop)) {Name = "RenderEngine", ApartmentState = ApartmentState.STA};

                // The render thread is able to run in background (since it has no clean shutdown)
                // but we call Shutdown() on exit of the window that is allocated to the primary
                // engine.
                m_RenderThread.IsBackground = true;




                m_RenderThread.Start(System.Windows.Threading.Dispatcher.CurrentDispatcher);


            }
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Use this method when a process shutdown request got increased and any access to the CLR moves dangerous.
        /// </summary>
        /// <remarks>
        /// The process starts shutting down because the user closes the application with ALT+F4 or any other
        /// condition causes a shutdown.
        /// 
        /// It seems that the shutdown caused by ALT+F4 also caused Javas AWT to terminate all threads forcefully
        /// when process shutdown is still pending!
        /// 
        /// Key for our architecture is to stop everything but leave all unmanaged ressources intact. The
        /// render thread shutdown has no side-effect on the cross API process (PAR 319).
        ///
        /// All programmer are asked/forced to never use the finalizers, ~XXX(), of this library to circumvent
        /// multi-threading issues.
        /// </remarks>
        public void PrepareForApplicationShutdown()
        {
            if (m_RenderThread != null)
            {
                //
                // Interrupt and terminate "our" render thread. Report final request status.
                //
                s_Logger.Debug("RenderLoop::PrepareForApplicationShutdown");
                // Set this first, so that Enqueue refuses new engines and the loop breaks on its
                // next pass.
                IsShutdownRequested = true;
                // Replacing the queue, rather than draining it, drops all pending engines at once.
                m_RenderQueue = new ConcurrentQueue<QuatatoStrongBox<RenderEngine>>();
                // Wakes a waiting loop so it sees the shutdown flag right away instead of after
                // its timeout.
                m_RenderEvent.Set();

                // Wait up to n times 20 ms for the render thread and ensure
                // that "our" RenderEngine gets the chance to finish any active call.
                int n = 10;
                // Waits at most 10 times 20 ms, that is 200 ms, before the thread is aborted.
                for (; n > 0; --n)
                {
                    // Wait for the render thread to shutdown.
                    var waitFor20Ms = TimeSpan.FromMilliseconds(20);
                    if (m_RenderThread.Join(waitFor20Ms))
                    {
                        break;
                    }

                    //
                    // Acquire and release exclusive access to the engine currently rendering,
                    // so that its active call can finish.
                    //
                    try
                    {
                        RenderEngine rengine = null;
                        lock (_engineCurrentlyUsedInRenderLoopLock)
                        {
                            // Copies the engine under the lock, so the exclusive lock below is
                            // taken without holding this lock.
                            rengine = _engineCurrentlyUsedInRenderLoop;
                        }

                        // Lock engine render loop exlusive.
                        // HINT: This halts all render operations for all those engines!
                        using (var exclusiveGuard =
                            (rengine == null ? null : rengine.GetExclusiveAccess()))
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        s_Logger.ErrorFormat("RenderLoop::PrepareForApplicationShutdown caught an unhandled exception. Exception details:\n{0}", ex);
                    }
                }

                // n reaches zero only when no Join succeeded within the 10 tries.
                if (n <= 0)
                {
                    // The loop catches ThreadAbortException and calls ResetAbort, then exits
                    // because the shutdown flag is set.
                    m_RenderThread.Abort();


                    var waitFor2000Ms = TimeSpan.FromSeconds(2);
                    if (!m_RenderThread.Join(waitFor2000Ms))
                    {
                        s_Logger.Warn("RenderLoop final shutdown failed.");
                    }
                }

                // "Garbage collect" thread
                m_RenderThread = null;
            }
        }

        /// <summary>
        /// Suspends rendering of all RenderEngine instances.
        /// </summary>
        /// <remarks>
        /// Once Suspend() is called any RenderEngine instance will stop to execute RenderFrame(..) after active render operation finished, and will resume
        /// when Resume() is called.
        /// </remarks>
        public void Suspend()
        {
            IsRenderingSuspended = true;
        }

        /// <summary>
        /// Resumes rendering of all RenderEngine instances after a Suspend() executed.
        /// </summary>
        /// <remarks>
        /// Calling Resume() causes any suspended RenderEngine instance to resume rendering by calling RenderFrame(..).
        /// </remarks>
        public void Resume()
        {
            IsRenderingSuspended = false;
        }


        protected void RenderLoop(Object data)
        {
            bool hasGotEvent = true;

            QuatatoStrongBox<RenderEngine> impl = null;
            RenderEngine render_engine = null;

            IRenderEngineLock exclusiveGuard = null;
            Stopwatch sw = null;

            // This clears any Suspend() call made before the thread started.
            IsRenderingSuspended = false;
            bool hasTimeslicesConsumed = false;

            while (true)
            {

                if (IsShutdownRequested)
                {
                    break;
                }

                impl = null;
                render_engine = null;
                try
                {
                    // While suspended, nothing is dequeued; the loop only idles, and queued
                    // engines stay in the queue.
                    if (IsRenderingSuspended == false && m_RenderQueue.TryDequeue(out impl))
                    {
                        render_engine = impl.Value;
                        // Clears the box, so the queue snapshot in Enqueue no longer matches this
                        // engine and it can be queued again for the next frame.
                        impl.Value = null;
                        lock (_engineCurrentlyUsedInRenderLoopLock)
                        {
                            _engineCurrentlyUsedInRenderLoop = render_engine;
                        }

                        // Logs "resumed" only when the loop switches from idle to rendering, not
                        // on every frame.
                        if (hasTimeslicesConsumed != hasGotEvent)
                        {
                            hasTimeslicesConsumed = hasGotEvent;
                            s_Logger.Debug("RenderLoop resumed.");
                        }

                        // 
                        // Critical section: render one frame with exclusive access to the engine.
                        //
                        using (exclusiveGuard = render_engine.GetExclusiveAccess())
                        {
                            // One logical time is read once, so the Before and After notifications
                            // report the same value.
                            TimeSpan logicalTime = render_engine.Device.LogicalTime;

                            render_engine.NotifyRenderingStateChangingDuringExclusiveAccess(
                                exclusiveGuard, RenderingStateChangingEventArgs.RenderingState.Starting, render_engine.Scene, logicalTime);
                            render_engine.RenderCore(exclusiveGuard, true);
                            render_engine.NotifyRenderingStateChangingDuringExclusiveAccess(
                                exclusiveGuard, RenderingStateChangingEventArgs.RenderingState.Finished, render_engine.Scene, logicalTime);
                        }

                        render_engine = null;
                        lock (_engineCurrentlyUsedInRenderLoopLock)
                        {
                            _engineCurrentlyUsedInRenderLoop = render_engine;
                        }
                    }
                    else
                    {
                        // Logs "suspending" once per switch from rendering to idle.
                        if (hasTimeslicesConsumed)
                        {
                            hasTimeslicesConsumed = false;
                            s_Logger.Debug("RenderLoop suspending...\n");
                        }

                        sw = new Stopwatch();
                        sw.Start();

                        RenderEngine.StaticNotifyRenderingStateIdle();

                        // Wait for new work for the rest of the 16 ms timeslice.
                        sw.Stop();
                        // Idle work counts against the 16 ms slice; for example, 5 ms of idle work
                        // leaves an 11 ms wait, and the result is never below 0.
                        var nReaminingTxMs = Math.Max(0, 16 - (int)(sw.ElapsedMilliseconds));
                        if (m_RenderEvent.WaitOne(nReaminingTxMs))
                        {
                            s_Logger.Debug("RenderLoop wakeup.");
                        }
                    }

                }
                catch (ThreadAbortException)
                {
                    // Abort is turned into an ordinary shutdown: ResetAbort keeps the thread
                    // alive, and the flag makes the loop exit on its next pass.
                    s_Logger.WarnFormat("RenderLoop has been aborted. Use Shutdown().", new object[] { });
                    IsShutdownRequested = true;
                    Thread.ResetAbort();
                }
                catch (Exception ex) 
                {
                    s_Logger.ErrorFormat("RenderLoop caught an unhandled exception. Exception details:\n{0}", ex);
                    if (RenderEngine.RenderThreadExceptionRaised != null)
                    {
                        // render_engine is the engine that failed, or null if the error came
                        // before or after its frame; an exception from the handler itself ends the
                        // thread.
                        RenderEngine.RenderThreadExceptionRaised(render_engine, ex);
                        render_engine = null;
                        // Clears the current engine so PrepareForApplicationShutdown does not wait
                        // on the engine that failed.
                        lock (_engineCurrentlyUsedInRenderLoopLock)
                        {
                            _engineCurrentlyUsedInRenderLoop = render_engine;
                        }
                    }
                    else
                    {
                        s_Logger.Warn("The exception will be ignored since no exception handler was installed.");
                    }
                }
            }

            s_Logger.Debug("RenderLoop stopped.");
        }

        #region IDisposable Members
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                DisposeUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    
    };
}
