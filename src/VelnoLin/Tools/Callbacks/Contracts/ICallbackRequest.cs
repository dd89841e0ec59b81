using System;

namespace VelnoLin.Tools.Callbacks.Contracts
{
    /// <summary>Easy contract for ICallbackRequests</summary>
    /// <typeparam name="TResult">The type of the request result</typeparam>
    /// <typeparam name="TContext">The type of the request context</typeparam>
    public interface ICallbackRequest<in TResult, TContext> : IRequest
        where TResult : ICallbackRequest<TResult, TContext>
    {
        /// <summary> Unique of this specific request</summary>
        long Id { get; }

        /// <summary> Context of the callback </summary>
        TContext Result { get; }

        /// <summary> The callback </summary>
        Action<TResult> ResponseCallback { get; }

        /// <summary>Request on the channel to get element one back e.g. </summary>
        void Response(TContext context);
    }
}
