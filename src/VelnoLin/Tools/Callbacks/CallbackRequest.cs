/*
 * Gives each request an Id and reports a result back through a callback. The constructor draws the
 * Id from a static counter. Response stores the result, then passes the request itself, as
 * TContext, to ResponseCallback if one is set.
 */
using System;
using System.Threading;
using VelnoLin.Tools.Callbacks.Contracts;

namespace VelnoLin.Tools.Callbacks
{
    public class CallbackRequest<TContext, TResult> : ICallbackRequest<TContext, TResult>
        where TContext : ICallbackRequest<TContext, TResult>
    {
        /// <summary>
        /// Starts at -1 so the first instance gets Id 0. Each closed generic type (each
        /// TContext/TResult pair) has its own counter.
        /// </summary>
        private static long _currentId = -1L;

        private readonly long _id;

        private TResult _result;
        private Action<TContext> _responseCallback;

        public CallbackRequest()
        {
            // Interlocked gives concurrent constructions distinct Ids.
            _id = Interlocked.Increment(ref _currentId);
        }

        /// <summary>
        /// A unique request Id
        /// </summary>
        public long Id => _id;

        /// <summary>
        /// {inheritdoc}
        /// </summary>
        public TResult Result { get => _result; private set => _result = value; }

        /// <summary>
        /// {inheritdoc}
        /// </summary>
        public Action<TContext> ResponseCallback
        {
            get => _responseCallback;
            set => _responseCallback = value;
        }

        /// <summary>
        /// {inheritdoc}
        /// </summary>
        public virtual void Response(TResult result)
        {
            Result = result;
            // The cast through object compiles for any TContext. It throws InvalidCastException if
            // this instance is not a TContext.
            ResponseCallback?.Invoke((TContext)(object)this);
        }
    }
}
