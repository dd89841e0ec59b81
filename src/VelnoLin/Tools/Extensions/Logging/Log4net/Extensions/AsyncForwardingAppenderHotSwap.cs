/*
 * A log4net forwarding appender that queues events on the logging thread and hands them to the
 * attached appenders from one low-priority background thread. Append fixes the selected fields of
 * each event and adds it, under a lock, to _currentCollection. The flush thread swaps that list
 * with _flushingCollection under the same lock and forwards the swapped events outside it, so
 * loggers do not wait on the downstream appenders. ActivateOptions must run before any Append,
 * because StartFlushing creates the lists, the lock and the thread. Closing drains the queue
 * before stopping. GrowType and GrowLimit govern a full queue, and error reports are queued as
 * Error events.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository;
using System;
using System.Collections.Generic;
using System.Threading;

namespace VelnoLin.Tools.Extensions.Logging.Log4net.Extensions
{
    public class AsyncForwardingAppenderHotSwap : ForwardingAppender
    {
        /// <summary>
        /// Turns each error report into an Error-level event named after the appender, queued with
        /// force so that GrowType limits never reject it.
        /// </summary>
        private class AsyncErrorHandler : IErrorHandler
        {
            private readonly AsyncForwardingAppenderHotSwap _asyncLogger;

            public AsyncErrorHandler(AsyncForwardingAppenderHotSwap asyncLogger)
            {
                _asyncLogger = asyncLogger;
            }

            #region Implementation of IErrorHandler

            public void Error(string message, Exception e, ErrorCode errorCode)
            {
                _asyncLogger.AppendInternal(
                    new LoggingEvent(typeof(AsyncForwardingAppenderHotSwap), (ILoggerRepository)null, _asyncLogger.Name, Level.Error, (object)message, e), force: true);
            }

            public void Error(string message, Exception e)
            {
                _asyncLogger.AppendInternal(
                    new LoggingEvent(typeof(AsyncForwardingAppenderHotSwap), (ILoggerRepository)null, _asyncLogger.Name, Level.Error, (object)message, e), force: true);
            }

            public void Error(string message)
            {
                _asyncLogger.AppendInternal(
                    new LoggingEvent(typeof(AsyncForwardingAppenderHotSwap), (ILoggerRepository)null, _asyncLogger.Name, Level.Error, (object)message, (Exception)null), force: true);
            }

            #endregion
        }
        private GrowType _growType;
        /// <summary>
        /// Limit on the events held in both lists together. It is consulted only when GrowType is
        /// Skip or Error.
        /// </summary>
        private int _growLimit = 3000000;
        /// <summary>
        /// New events go into _currentCollection, and _flushingCollection holds the batch being
        /// forwarded. Both lists, the waiter and the locker exist only between StartFlushing and
        /// StopFlushing.
        /// </summary>
        private List<LoggingEvent> _currentCollection;
        private List<LoggingEvent> _flushingCollection;
        /// <summary>
        /// Set when an event lands in an empty current list, which wakes the flush thread.
        /// </summary>
        private AutoResetEvent _asyncFlushWaiter;
        private object _asyncFlushLocker;
        private Thread _asyncFlushThread;
        /// <summary>
        /// _overflowError records that the overflow message has already been reported, so Error
        /// mode reports it once per overflow episode.
        /// </summary>
        private bool _flushingStarted, _overflowError;
        /// <summary>
        /// These fields are captured on the logging thread. ThreadName therefore records the
        /// caller's thread rather than the flush thread.
        /// </summary>
        private FixFlags _fixFlags = FixFlags.Message | FixFlags.ThreadName | FixFlags.Exception;
        public GrowType GrowType
        {
            get { return _growType; }
            set { _growType = value; }
        }
        public int GrowLimit
        {
            get { return _growLimit; }
            // Clamped to at least 1; for example, setting 0 or -5 stores 1.
            set { _growLimit = Math.Max(1, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating which fields of the <see cref="T:log4net.Core.LoggingEvent"/> should be fixed.
        /// </summary>
        /// <value>The <see cref="Fix"/> property determines which fields of the <see cref="T:log4net.Core.LoggingEvent"/>
        /// to override when the event is fixed.</value>
        /// <remarks>
        /// <para>Set the fields that you want to be fixed out of the possible options:
        /// Thread, Location, MDC, Message, Domain, Identity, Exception.  
        /// </para>
        /// </remarks>
        public virtual FixFlags Fix
        {
            get { return this._fixFlags; }
            set { this._fixFlags = value; }
        }

        public AsyncForwardingAppenderHotSwap()
        {
            // Replaces the base error handler, so errors reported by this appender enter its own
            // queue.
            base.ErrorHandler = new AsyncErrorHandler(this);
        }

        /// <summary>
        /// Queues one event, or null as the stop sentinel. force skips the limit checks and is used
        /// for the sentinel and for error reports. This requires StartFlushing to have run first,
        /// because lock cannot take a null _asyncFlushLocker.
        /// </summary>
        private void AppendInternal(LoggingEvent loggingEvent, bool force)
        {
            if (loggingEvent != null)
            {
                // Fixing the event here captures its volatile fields before it is handed to
                // another thread.
                loggingEvent.Fix = Fix;
            }
            bool activateFlushing = false;
            lock (_asyncFlushLocker)
            {
                if (!force)
                {
                    // Counts the events waiting plus those the flush thread is still forwarding.
                    int currentCount = _currentCollection.Count + _flushingCollection.Count;
                    // Skip drops the event silently once the limit is reached. Grow matches
                    // neither branch, so the queue has no bound.
                    if (_growType == GrowType.Skip && currentCount >= _growLimit)
                        return;
                    if (_growType == GrowType.Error)
                    {
                        // The warning re-arms only after the queue drains to half the limit; with
                        // the default of 3000000 that means 1500000 events or fewer.
                        if (_overflowError && currentCount <= _growLimit / 2)
                            _overflowError = false;
                        if (currentCount >= _growLimit)
                        {
                            if (!_overflowError)
                            {
                                // This re-enters AppendInternal with force through
                                // AsyncErrorHandler. Monitor locks are re-entrant, so the nested
                                // lock succeeds and the message is queued despite the full buffer.
                                ErrorHandler.Error($"Asynchronous buffer limit met ({_growLimit}). Some logging events were skipped!");
                                _overflowError = true;
                            }
                            return;
                        }
                    }
                }
                // Only the change from empty to non-empty signals the thread. Any later adds
                // before the next swap land in the same batch.
                if (_currentCollection.Count == 0)
                {
                    activateFlushing = true;
                }
                _currentCollection.Add(loggingEvent);
            }
            if (activateFlushing)
            {
                // An AutoResetEvent stays set until the flush thread's next WaitOne, so a Set made
                // while the thread is forwarding is not lost.
                _asyncFlushWaiter.Set();
            }
        }
        /// <summary>
        /// Creates fresh lists, a wait handle and a lock, then starts a background thread named
        /// after the appender at the lowest priority; as a background thread it does not keep the
        /// process alive.
        /// </summary>
        private void StartFlushing()
        {
            if (_flushingStarted)
                throw new InvalidOperationException("Asynchronous flushing is already started!");
            _currentCollection = new List<LoggingEvent>();
            _flushingCollection = new List<LoggingEvent>();
            _asyncFlushWaiter = new AutoResetEvent(false);
            _asyncFlushLocker = new object();
            _asyncFlushThread = new Thread(FlushThreadMethod);
            _asyncFlushThread.Name = Name;
            _asyncFlushThread.IsBackground = true;
            _asyncFlushThread.Priority = ThreadPriority.Lowest;
            _asyncFlushThread.Start();
            _flushingStarted = true;
            _overflowError = false;
        }
        /// <summary>
        /// Queues the null sentinel with force so it is accepted even when the queue is full. It
        /// then joins the thread, which forwards everything queued ahead of the sentinel, and
        /// resets all shared state so StartFlushing can run again.
        /// </summary>
        private void StopFlushing()
        {
            if (!_flushingStarted) return;
            AppendInternal(null, true);
            _asyncFlushThread.Join();
            _asyncFlushThread = null;
            _currentCollection = null;
            _flushingCollection = null;
            _asyncFlushWaiter = null;
            _asyncFlushLocker = null;
            _flushingStarted = false;
            _overflowError = false;
        }
        /// <summary>
        /// Each pass swaps the lists under the lock, forwards the swapped batch outside it, clears
        /// that batch, and waits for a signal. A null entry ends the loop. On the first pass both
        /// lists are empty, so the thread goes straight to waiting.
        /// </summary>
        private void FlushThreadMethod()
        {
            bool done = false;
            while (!done)
            {
                lock (_asyncFlushLocker)
                {
                    //perform flushing collection swap
                    Swap(ref _currentCollection, ref _flushingCollection);
                }
                // After the swap, new events go into the other list, so this loop can run without
                // holding the lock.
                foreach (LoggingEvent loggingEvent in _flushingCollection)
                {
                    if (loggingEvent == null)
                    {
                        done = true; break;
                    }
                    base.Append(loggingEvent);
                }
                // Cleared so the list is empty when it is swapped back in as the current list,
                // which keeps the empty check in AppendInternal accurate.
                _flushingCollection.Clear();
                if (!done)
                {
                    _asyncFlushWaiter.WaitOne();
                }
            }
        }

        /// <summary>
        /// Exchanges the two references, so the lists trade roles without copying any events.
        /// </summary>
        private static void Swap<T>(ref T a, ref T b)
        {
            T oldA = a;
            a = b;
            b = oldA;
        }

        #region Overrides of ForwardingAppender
        /// <summary>
        /// Shuts down the appender.
        /// </summary>
        protected override void OnClose()
        {
            // Drains and stops the flush thread before the base closes the attached appenders, so
            // queued events still reach them.
            StopFlushing();
            base.OnClose();
        }
        #endregion Overrides of ForwardingAppender

        /// <summary>
        /// Append method. Enqueues the event in the event queue.
        /// </summary>
        protected override void Append(LoggingEvent loggingEvent)
        {
            // Null is ignored here because null is reserved as the stop sentinel.
            if (loggingEvent == null)
                return;
            AppendInternal(loggingEvent, false);
        }
        protected override void Append(LoggingEvent[] loggingEvents)
        {
            // Each event goes through the single-event path, so limits are checked per event.
            foreach (var loggingEvent in loggingEvents)
                Append(loggingEvent);
        }

        public override void ActivateOptions()
        {
            // Any running flush thread is drained and stopped first. StartFlushing runs after base
            // activation and reads Name, so the new thread gets the configured name.
            StopFlushing();
            base.ActivateOptions();
            StartFlushing();
        }
    }
}
