using System;
using System.Collections.Generic;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Generic response contract with typed result. It largely behaves like an HTTP response.
    /// Used for passing complex method return values back to the caller, often to reduce coupling
    /// between a service implementation and whatever client interface the caller uses.
    /// </summary>
    public interface IResponse<out TResult> : IBaseResponse
    {
        /// <summary>
        /// Returns the typed result carried by this response.
        /// </summary>
        TResult GetResult();

        /// <summary>
        /// Gets the typed result carried by this response, as <see cref="GetResult"/> returns it.
        /// </summary>
        TResult Result { get; }

        // Interface methods
        IResponse<TResult> AppendHint(Hint hint);
        /// <summary>
        /// Appends several hints in one call, in the order the sequence yields them.
        /// </summary>
        IResponse<TResult> AppendHint(IEnumerable<Hint> hints);

        IResponse<TResult> AppendInfo(string message);
        IResponse<TResult> AppendInfo(IEnumerable<string> messages);
        /// <summary>
        /// The message is a format string filled from the given arguments.
        /// </summary>
        IResponse<TResult> AppendInfo(string message, params object[] args);
        /// <summary>
        /// Adds an info hint taken from the request's internal log message, which may hold
        /// sensitive details.
        /// </summary>
        IResponse<TResult> AppendInfo(IRequest request);

        IResponse<TResult> AppendWarning(string message);
        IResponse<TResult> AppendWarning(IEnumerable<string> messages);
        IResponse<TResult> AppendWarning(string message, params object[] args);

        IResponse<TResult> AppendError(string message);
        IResponse<TResult> AppendError(IEnumerable<string> messages);
        IResponse<TResult> AppendError(string message, params object[] args);
        /// <summary>
        /// Records the exception as an error hint.
        /// </summary>
        IResponse<TResult> AppendError(Exception ex);

        /// <summary>
        /// Replaces the structured error a client can use to handle the failure.
        /// </summary>
        IResponse<TResult> SetErrorDescriptor(ErrorDescriptor errorDescriptor);

        /// <summary>
        /// Copies the <see cref="IBaseResponse.Hints"/> and <see cref="IBaseResponse.ErrorDescriptor"/> from the given other <see cref="IBaseResponse"/>.
        /// </summary>
        /// <param name="other">The other instance to copy from.</param>
        /// <returns>This response.</returns>
        IResponse<TResult> CopyFrom(IBaseResponse other);
    }
}
