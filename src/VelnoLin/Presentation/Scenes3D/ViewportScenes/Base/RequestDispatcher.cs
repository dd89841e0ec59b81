/*
 * Routes requests from an observable to handlers registered per request type, and runs each one
 * either at once on the dispatcher thread or later in the arrange pass. OnNewViewRequest picks the
 * first matching handler. If the handler's predicate fails, the request waits in the predicate
 * queue. If the handler is unbuffered, the request runs through Dispatch; otherwise it joins the
 * request queue and an arrange invalidation is dispatched. HandleArrangeRequests is called from
 * the arrange pass and drains both queues, looping while new requests have marked them dirty;
 * RetriggerDelayedRequests resubmits the waiting requests. Both queues and their dirty flags are
 * guarded by a lock on the instance, because requests can arrive off the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using VelnoLin.Resources;
using VelnoLin.Tools.Callbacks.Contracts;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes.Base
{
    /// <summary>
    /// Allows to check if a corresponding arrange pass is currently done and if requests should be delayed.
    /// Needed for flickering.
    /// </summary>
    public class RequestDispatcher
    {
        private readonly Dispatcher _dispatcher;
        private readonly Action _invalidateArrange;
        /// <summary>
        /// Holds requests whose handler is buffered and whose predicate held; it is emptied at the
        /// start of each pass in HandleArrangeRequests.
        /// </summary>
        private readonly IList<IRequest> _requestQueue;
        /// <summary>
        /// Holds requests whose handler predicate returned false. Unlike _requestQueue, entries
        /// stay here until a handler has run them, either in the arrange pass or through
        /// RetriggerDelayedRequests.
        /// </summary>
        private readonly IList<IRequest> _predicateRequestQueue;
        /// <summary>
        /// Registration order matters: every lookup takes the first handler that matches, and an
        /// override moves the replaced entry to the end.
        /// </summary>
        private readonly List<RequestHandlerInfo> _handler;
        private IDisposable _requestObservable;
        private bool _isHandlingArrangeRequests;
        /// <summary>
        /// Set when a request is queued and cleared when a pass copies the queue, so
        /// HandleArrangeRequests knows whether to loop again.
        /// </summary>
        private bool _requestQueueDirty;
        private bool _predicateRequestQueueDirty;

        /// <summary>
        /// Requests are handled on the given dispatcher's thread; a buffered one invalidates the arrange pass through
        /// <paramref name="invalidateArrange"/> and runs in <see cref="HandleArrangeRequests"/>.
        /// </summary>
        public RequestDispatcher(Dispatcher dispatcher, Action invalidateArrange)
        {
            _dispatcher = dispatcher;
            _invalidateArrange = invalidateArrange;
            _requestQueue = new List<IRequest>();
            _predicateRequestQueue = new List<IRequest>();
            _handler = new List<RequestHandlerInfo>();
        }

        public void SubscribeTo(IObservable<IRequest> observable)
        {
            // Only one source feeds the dispatcher, so a second call drops the earlier
            // subscription.
            _requestObservable?.Dispose();
            _requestObservable = observable.Subscribe(request => OnNewViewRequest(request));
        }

        /// <summary>
        /// Handles a request right now.
        /// </summary>
        /// <typeparam name="T">The type of request</typeparam>
        /// <param name="handler">The handler.</param>
        /// <param name="predicate"></param>
        public void HandleImmediateRequest<T>(Action<T> handler, Func<bool> predicate = null) where T : IRequest
        {
            DoAddHandler(handler, predicate, false);
        }

        /// <summary>
        /// Delays the request until the arrange pass is done.
        /// </summary>
        /// <typeparam name="T">The type of request</typeparam>
        /// <param name="handler">The handler.</param>
        /// <param name="predicate"></param>
        public void HandleRequestInArrange<T>(Action<T> handler, Func<bool> predicate = null) where T : IRequest
        {
            DoAddHandler(handler, predicate, true);
        }

        /// <summary>
        /// Handles a request right now.
        /// </summary>
        /// <typeparam name="T">The type of request</typeparam>
        /// <param name="handler">The handler.</param>
        /// <param name="predicate"></param>
        public void OverrideImmediateRequest<T>(Action<T> handler, Func<bool> predicate = null) where T : IRequest
        {
            DoOverrideHandler(handler, predicate, false);
        }

        /// <summary>
        /// Delays the request until the arrange pass is done.
        /// </summary>
        /// <typeparam name="T">The type of request</typeparam>
        /// <param name="handler">The handler.</param>
        /// <param name="predicate"></param>
        public void OverrideRequestInArrange<T>(Action<T> handler, Func<bool> predicate = null) where T : IRequest
        {
            DoOverrideHandler(handler, predicate, true);
        }

        /// <summary>
        /// Handles the arrange requests.
        /// Typically called by <see cref="UIElement.ArrangeOverride"/>
        /// </summary>
        public void HandleArrangeRequests()
        {
            // Reentrancy guard: a handler that triggers another arrange call returns here, and the
            // outer loop still picks up its new requests through the dirty flags.
            if (_isHandlingArrangeRequests)
                return;

            _isHandlingArrangeRequests = true;
            try
            {
            do
            {
                List<IRequest> requestQueueCopy;
                List<IRequest> predicateQueueCopy;
                lock (this)
                {
                    // Copying and clearing under the lock lets the handlers run without holding
                    // it, and requests that arrive meanwhile go into the emptied queue.
                    requestQueueCopy = _requestQueue.ToList();
                    _requestQueue.Clear();
                    _requestQueueDirty = false;

                    // The predicate queue is copied but not cleared; entries leave it only after a
                    // handler has run them.
                    predicateQueueCopy = _predicateRequestQueue.ToList();
                    _predicateRequestQueueDirty = false;
                }

                // First throws if no handler's CanBeExecuted accepts the request; the finally
                // block still resets the guard.
                foreach (var request in requestQueueCopy)
                    _handler
                        .First(i => i.CanBeExecuted(request, true)).Handler(request);

                // Each waiting request goes to the first handler whose CanBeExecuted accepts it;
                // after that handler runs, the callback removes the request from the predicate
                // queue under the lock.
                foreach (var request in predicateQueueCopy)
                {
                    var requestCopy = request;
                    _handler
                        .FirstOrDefault(i => i.CanBeExecuted(request, true))
                        .InvokeOnInstanceIfNotNull(i =>
                        {
                            i.Handler(requestCopy);
                            lock (this)
                            {
                                _predicateRequestQueue.Remove(requestCopy);
                            }
                        });
                }
            } while (CheckQueuesDirty());
            }
            finally
            {
                _isHandlingArrangeRequests = false;
            }
        }

        /// <summary>
        /// Retriggers all delayed requests.
        /// </summary>
        public void RetriggerDelayedRequests()
        {
            List<IRequest> predicateQueueCopy;
            lock (this)
            {
                predicateQueueCopy = _predicateRequestQueue.ToList();
            }
            // A request leaves the queue only if OnNewViewRequest ran it or buffered it. If its
            // predicate still fails, OnNewViewRequest finds it already queued and does not add it
            // twice.
            foreach (var request in predicateQueueCopy)
                if (OnNewViewRequest(request))
                    lock (this)
                        _predicateRequestQueue.Remove(request);
        }

        private bool CheckQueuesDirty()
        {
            lock (this)
            {
                return _requestQueueDirty || _predicateRequestQueueDirty;
            }
        }

        private void DoAddHandler<T>(Action<T> handler, Func<bool> predicate, bool handleInArrange)
            where T : IRequest
        {
            // Throws if any registered handler matches T, so each type is registered once; the
            // Override methods replace an existing registration.
            if (_handler.Any(i => i.Matches(typeof(T))))
                throw new FenterixInvalidOperationException("A handler for this type is already registered.");

            _handler.Add(new RequestHandlerInfo(typeof(T), o => handler((T)o), handleInArrange, predicate));
        }

        private void DoOverrideHandler<T>(Action<T> handler, Func<bool> predicate, bool handleInArrange)
            where T : IRequest
        {
            RequestHandlerInfo handlerInfo = _handler.FirstOrDefault(h => h.Matches(typeof(T)));

            if (handlerInfo == null)
                throw new FenterixInvalidOperationException(
                    "A handler for this type cannot be overwritten because it was not registered.");

            // Removing and re-adding puts the new handler last, which can change which handler
            // wins when several match one request.
            _handler.Remove(handlerInfo);
            _handler.Add(new RequestHandlerInfo(typeof(T), o => handler((T)o), handleInArrange, predicate));
        }

        private bool OnNewViewRequest(IRequest request)
        {
            // When no handler matches, the request is neither queued nor run.
            var handler = _handler.FirstOrDefault(h => h.Matches(request));

            if (handler == null)
                return false;

            // The predicate is checked on the calling thread before anything is dispatched.
            if (!handler.Predicate())
            {
                if (!_predicateRequestQueue.Contains(request))
                {
                    lock (this)
                    {
                        _predicateRequestQueue.Add(request);
                        _predicateRequestQueueDirty = true;
                    }
                }

                return false;
            }

            if (!handler.IsBuffered)
            {
                // Dispatch runs synchronously, so here true means the handler has already
                // finished.
                Dispatch(() => handler.Handler(request));
                return true;
            }

            lock (this)
            {
                _requestQueue.Add(request);
                _requestQueueDirty = true;
            }

            // The request itself runs later, when the invalidated arrange pass calls
            // HandleArrangeRequests.
            Dispatch(() => _invalidateArrange());
            return true;
        }

        private void Dispatch(Action action)
        {
            // On the owning thread the action runs inline. Otherwise Invoke blocks the caller at
            // DataBind priority until the dispatcher thread has run it.
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.Invoke(action, DispatcherPriority.DataBind);
        }
    }
}
