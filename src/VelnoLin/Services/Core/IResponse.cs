using System;
using System.Collections.Generic;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Response contract without a typed result. Every append and set method returns the response
    /// so calls can be chained.
    /// </summary>
    public interface IResponse : IBaseResponse
    {
        // Interface methods

        IResponse AppendHint(Hint hint);
        /// <summary>
        /// Appends several hints in one call, in the order the sequence yields them.
        /// </summary>
        IResponse AppendHint(IEnumerable<Hint> hints);

        IResponse AppendInfo(string message);
        IResponse AppendInfo(IEnumerable<string> messages);
        /// <summary>
        /// The message is a format string filled from the given arguments.
        /// </summary>
        IResponse AppendInfo(string message, params object[] args);
        IResponse AppendInfo(IRequest request);

        IResponse AppendWarning(string message);
        IResponse AppendWarning(IEnumerable<string> messages);
        IResponse AppendWarning(string message, params object[] args);

        IResponse AppendError(string message);
        IResponse AppendError(IEnumerable<string> messages);
        IResponse AppendError(string message, params object[] args);
        /// <summary>
        /// Records the exception as an error hint.
        /// </summary>
        IResponse AppendError(Exception ex);

        IResponse SetErrorDescriptor(ErrorDescriptor errorDescriptor);

        /// <summary>
        /// Copies the <see cref="IBaseResponse.Hints"/> and <see cref="IBaseResponse.ErrorDescriptor"/> from the given other <see cref="IBaseResponse"/>.
        /// </summary>
        /// <param name="other">The other instance to copy from.</param>
        /// <returns>This response.</returns>
        IResponse CopyFrom(IBaseResponse other);
    }
}
