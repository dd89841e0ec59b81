using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// A response carrying a result of type <typeparamref name="TResult"/>, together with hints and an optional error description.
    /// </summary>
    [DataContract]
    public class Response<TResult> : IResponse<TResult>, IBaseResponse
    {
        /// <summary>
        /// Creates an empty response.
        /// </summary>
        public Response()
        {
            // The list starts empty so the Append methods and the Has checks can run without null
            // checks.
            Hints = new List<Hint>();
            // The descriptor stays unset until an error is recorded or a factory supplies one.
            ErrorDescriptor = default;
        }

        /// <summary>
        /// The bool default leaves a new response unsuccessful until Succeeded is set to true.
        /// </summary>
        private bool succeeded;

        /// <summary>
        /// Was the method related to this response successful?
        /// </summary>
        [DataMember]
        public bool Succeeded
        {
            get => succeeded;
            set => succeeded = value;
        }

        /// <summary>
        /// Info hints that reflect the results in this response.
        /// </summary>
        [DataMember]
        public List<Hint> Hints
        {
            get => hints;
            protected set => hints = value;
        }
        private List<Hint> hints;

        /// <summary>
        /// The description of any error that occurred in response to this request.
        /// <para/>
        /// May be null <see langword="null"/> if no error occurred.
        /// <para/>
        /// Valuable for determining logic behavior and tolerance.
        /// </summary>
        /// <example>
        /// 00: [TokenNotFound] -> The token id is invalid.
        /// </example>
        [DataMember]
        public ErrorDescriptor ErrorDescriptor
        {
            get => errorDescriptor;
            set => errorDescriptor = value;
        }
        private ErrorDescriptor errorDescriptor;

        /// <summary>
        /// The result of the primary function.
        /// </summary>
        [DataMember]
        public TResult Result
        {
            get => result;
            set => result = value;
        }

        private TResult result;

        /// <summary>
        /// Returns the value of <see cref="Result"/>.
        /// </summary>
        public TResult GetResult() => Result;

        /// <summary>
        /// The interface members return IResponse&lt;TResult&gt;; each forwards to the public
        /// overload of the same name, which returns Response&lt;TResult&gt; so chained calls keep
        /// the concrete type. Any change in behaviour belongs in the public overload, not here.
        /// </summary>
        IResponse<TResult> IResponse<TResult>.AppendHint(Hint hint)
            => AppendHint(hint);

        /// <summary>
        /// Adds <paramref name="hint"/> to <see cref="Hints"/>.
        /// </summary>
        public Response<TResult> AppendHint(Hint hint)
        {
            // Hints with a null, empty or whitespace Message are dropped here. CopyFrom relies on
            // this path, so it applies the same filter to copied hints.
            if (string.IsNullOrWhiteSpace(hint.Message)) return this;

            Hints.Add(hint);

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendHint(IEnumerable<Hint> hints)
            => AppendHint(hints);

        /// <summary>
        /// Adds each item in <paramref name="hints"/> to <see cref="Hints"/>.
        /// </summary>
        public Response<TResult> AppendHint(IEnumerable<Hint> hints)
        {
            // A null sequence is a no-op. Items are added as they are, with no check on their
            // Message, unlike the single-hint overload.
            if (hints == null) return this;

            foreach (var hint in hints)
                Hints.Add(hint);

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendInfo(string message)
            => AppendInfo(message);

        /// <summary>
        /// Adds an info message to <see cref="Hints"/>.
        /// </summary>
        public Response<TResult> AppendInfo(string message)
        {
            // A null, empty or whitespace message is ignored, so callers can pass optional text
            // without checking it first.
            if (string.IsNullOrWhiteSpace(message)) return this;

            Hints.Add(new Hint(message));

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendInfo(IEnumerable<string> messages)
            => AppendInfo(messages);

        /// <summary>
        /// Adds an info message for each item in <paramref name="messages"/> to <see cref="Hints"/>.
        /// </summary>
        public Response<TResult> AppendInfo(IEnumerable<string> messages)
        {
            if (messages == null) return this;

            // Each entry is checked on its own, so null or empty entries are skipped without
            // stopping the loop. An empty sequence adds nothing.
            foreach (var message in messages)
            {
                // This is an empty check rather than a whitespace check, so a whitespace-only
                // entry is still added as an info hint.
                if (!string.IsNullOrEmpty(message))
                    Hints.Add(new Hint(message));
            }

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendInfo(string message, params object[] args)
            => AppendInfo(message, args);

        /// <summary>
        /// Attempts to format <paramref name="message"/> with <paramref name="args"/> and adds them as an info message to <see cref="Hints"/>.
        /// </summary>
        public Response<TResult> AppendInfo(string message, params object[] args)
        {
            // A null args array, passed explicitly, skips string.Format, so the message is stored
            // verbatim and any braces in it stay literal. With a non-null array the message is a
            // format string: AppendInfo("{0} of {1}", 3, 5) stores "3 of 5".
            if (args == null)
            {
                if (!string.IsNullOrWhiteSpace(message))
                    Hints.Add(new Hint(message));
            }
            else if (!string.IsNullOrWhiteSpace(message))
                Hints.Add(new Hint(string.Format(message, args)));

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendInfo(IRequest request)
            => AppendInfo(request);

        /// <summary>
        /// Appends the <see cref="IRequest"/> as a log entry.
        /// </summary>
        public Response<TResult> AppendInfo(IRequest request)
        {
            // A null request adds nothing. Otherwise its log text goes through the single-message
            // info overload, so blank text is also dropped.
            if (request != null)
                AppendInfo(request.ToLogMessage());

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendWarning(string message)
            => AppendWarning(message);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting warning messages.
        /// </summary>
        public Response<TResult> AppendWarning(string message)
        {
            // Blank messages are ignored. Stored hints carry the Warning category, which is what
            // HasWarningHints looks for.
            if (!string.IsNullOrWhiteSpace(message))
                Hints.Add(new Hint(HintCategory.Warning, message));
            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendWarning(IEnumerable<string> messages)
            => AppendWarning(messages);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting warning messages.
        /// </summary>
        public Response<TResult> AppendWarning(IEnumerable<string> messages)
        {
            if (messages == null) return this;

            foreach (var message in messages)
            {
                // This is an empty check rather than a whitespace check, so a whitespace-only
                // entry is still added as a warning.
                if (!string.IsNullOrEmpty(message))
                    Hints.Add(new Hint(HintCategory.Warning, message));
            }

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendWarning(string message, params object[] args)
            => AppendWarning(message, args);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting warning messages.
        /// </summary>
        public Response<TResult> AppendWarning(string message, params object[] args)
        {
            // Follows the same rule as the info overload: null args means the text is used
            // verbatim, otherwise it is a format string and the result is stored as a Warning.
            if (args == null)
            {
                if (!string.IsNullOrWhiteSpace(message))
                    Hints.Add(new Hint(HintCategory.Warning, message));
            }
            else if (!string.IsNullOrWhiteSpace(message))
                Hints.Add(new Hint(HintCategory.Warning, string.Format(message, args)));

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendError(string message)
            => AppendError(message);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting error messages.
        /// </summary>
        public Response<TResult> AppendError(string message)
        {
            // Blank messages are ignored. Stored hints carry the Error category, which is what
            // HasErrorHints looks for.
            if (!string.IsNullOrWhiteSpace(message))
                Hints.Add(new Hint(HintCategory.Error, message));

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendError(IEnumerable<string> messages)
            => AppendError(messages);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting error messages.
        /// </summary>
        public Response<TResult> AppendError(IEnumerable<string> messages)
        {
            if (messages == null) return this;

            foreach (var message in messages)
            {
                // This is an empty check rather than a whitespace check, so a whitespace-only
                // entry is still added as an error.
                if (!string.IsNullOrEmpty(message))
                    Hints.Add(new Hint(HintCategory.Error, message));
            }

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendError(string message, params object[] args)
            => AppendError(message, args);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting error messages.
        /// </summary>
        public Response<TResult> AppendError(string message, params object[] args)
        {
            // Follows the same rule as the info overload: null args means the text is used
            // verbatim, otherwise it is a format string and the result is stored as an Error.
            if (args == null)
            {
                if (!string.IsNullOrWhiteSpace(message))
                    Hints.Add(new Hint(HintCategory.Error, message));
            }
            else if (!string.IsNullOrWhiteSpace(message))
                Hints.Add(new Hint(HintCategory.Error, string.Format(message, args)));

            return this;
        }

        IResponse<TResult> IResponse<TResult>.AppendError(Exception ex)
            => AppendError(ex);

        /// <summary>
        /// Acts on <see cref="Hints"/> with the intent of collecting error messages.
        /// </summary>
        public Response<TResult> AppendError(Exception exception)
        {
            // Each line from the exception's log list becomes its own Error hint, in list order.
            // Blank lines are dropped by the single-message overload.
            foreach (string msg in exception.ToLogMessageList())
                AppendError(msg);

            return this;
        }

        IResponse<TResult> IResponse<TResult>.SetErrorDescriptor(ErrorDescriptor errorDescriptor)
            => SetErrorDescriptor(errorDescriptor);

        /// <summary>
        /// Sets <see cref="ErrorDescriptor"/>.
        /// </summary>
        /// <remarks>
        /// <see cref="ErrorDescriptor"/> is intended to communicate the particulars of any particular error that took place to the caller.
        /// <para/>
        /// This distinction is intentional, it allows callers to handle errors without leaning on parsing log messages or hint messages.
        /// </remarks>
        public Response<TResult> SetErrorDescriptor(ErrorDescriptor errorDescriptor)
        {
            // This replaces any descriptor already set; passing null clears it.
            ErrorDescriptor = errorDescriptor;
            return this;
        }

        /// <summary>
        /// Returns <see langword="true"/> <see langword="if"/> <see cref="Hints"/> has items.
        /// </summary>
        public bool HasContext()
            => HasHints();

        /// <summary>
        /// Returns <see langword="true"/> <see langword="if"/> <see cref="Hints"/> has items.
        /// </summary>
        public bool HasHints()
            => Hints.Count > 0;

        /// <summary>
        /// Returns <see langword="true"/> <see langword="if"/> <see cref="Hints"/> has info messages.
        /// </summary>
        public bool HasInfoHints()
            => Hints.Any(h => h.Category == HintCategory.Info);

        /// <summary>
        /// Returns <see langword="true"/> <see langword="if"/> <see cref="Hints"/> has warnings.
        /// </summary>
        public bool HasWarningHints()
            => Hints.Any(h => h.Category == HintCategory.Warning);

        /// <summary>
        /// Returns <see langword="true"/> <see langword="if"/> <see cref="Hints"/> has errors.
        /// </summary>
        public bool HasErrorHints()
            => Hints.Any(h => h.Category == HintCategory.Error);

        /// <summary>
        /// Copies information from <paramref name="other"/> to the current instance.
        /// </summary>
        public IResponse<TResult> CopyFrom(IBaseResponse other)
        {
            // Succeeded and ErrorDescriptor are overwritten from other, but hints are appended
            // after the ones already present, not replacing them. Result is never copied, so it
            // keeps its current value.
            Succeeded = other.Succeeded;
            ErrorDescriptor = other.ErrorDescriptor;
            // Copied hints go through AppendHint, so hints from other with a blank message are not
            // carried over.
            other.Hints.ForEach(AddCopiedHint);

            return this;
        }

        /// <summary>
        /// This exists so it can be passed as a method group to List.ForEach.
        /// </summary>
        private void AddCopiedHint(Hint hint)
            => AppendHint(hint);

        #region Static Factory

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(string failureMessage)
        {
            // Each factory sets Succeeded to false and Result to default explicitly. Both match
            // the constructor defaults, and the assignments make the failed state plain at the
            // call site.
            var response = new Response<TResult> { Succeeded = false, Result = default };
            // A blank failureMessage adds no hint, so the response can end up failed with an empty
            // Hints list.
            response.AppendError(failureMessage);
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage);
            // Log messages are added after the failure message, as Info hints, in list order. A
            // null list is skipped.
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and an <see cref="ErrorDescriptor"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = errorDescriptor };
            response.AppendError(failureMessage);
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and an <see cref="ErrorDescriptor"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            // Setting the descriptor after construction gives the same result as setting it in the
            // initializer.
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            // When args is empty the message is still passed through string.Format, so braces in
            // it must be escaped as {{ and }}.
            response.AppendError(failureMessage, args);
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and an <see cref="ErrorDescriptor"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = errorDescriptor };
            response.AppendError(failureMessage, args);
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and an <see cref="ErrorDescriptor"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage);

            // Hint order is the failure message first, then one Error hint per exception log line.
            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            // Log messages come after the exception lines, so the error hints stay grouped at the
            // front.
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/> and <paramref name="exception"/> message.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };

            response.AppendError(failureMessage);
            // The request's log text is stored as an Error hint, not an Info hint as
            // AppendInfo(IRequest) would store it. The request is used without a null check here.
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());
            // Hint order is the failure message, then the request text, then the log messages as
            // Info hints.
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = errorDescriptor };
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = errorDescriptor };
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            // Hint order is the failure message, then the exception lines, then the request text.
            // Log messages, where an overload takes them, come last.
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, includes the provided <paramref name="failureMessage"/>, <paramref name="exception"/> message, and <paramref name="request"/>.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
                response.AppendError(message);

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        #region Other Response

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, referencing the provided <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other)
        {
            // Hints from other are added straight to the list, bypassing AppendHint, so they keep
            // their category and order and blank messages are kept too. Succeeded is false
            // whatever other held, and Result is not copied.
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, referencing the provided <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, List<string> logMessages)
        {
            // Copied hints come first, followed by the log messages as Info hints.
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor)
        {
            // The initializer first takes other's descriptor, and the next line overwrites it, so
            // the errorDescriptor argument always wins, even when it is null.
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, List<string> logMessages)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // The failure message is added before other's hints, so it is the first hint in the
            // new response.
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // Hint order is the failure message, then other's hints, then the log messages.
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // This overwrites the descriptor copied from other in the initializer.
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // Formatting happens before other's hints are copied. A FormatException therefore
            // leaves no response to return.
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="request"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // Here other's hints come first and the request text is added after them as an Error
            // hint.
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="request"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, List<string> logMessages)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="request"/> and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="request"/> and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // Hint order is the failure message, then other's hints, then the request text. Log
            // messages come last where the overload takes them.
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>, <paramref name="request"/>, and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // The given descriptor replaces the one taken from other, including when it is null.
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>, <paramref name="request"/> and <paramref name="errorDescriptor"/>  and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/> and <paramref name="request"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>, <paramref name="request"/>, and <paramref name="errorDescriptor"/> and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // The given descriptor replaces the one taken from other. Hint order is the formatted
            // message, other's hints, then the request text.
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            return response;
        }

        /// <summary>
        /// Creates a <see cref="Response"/> representing a failed response, including the provided <paramref name="failureMessage"/>, <paramref name="request"/> and <paramref name="errorDescriptor"/>  and referencing the <paramref name="other"/> response.
        /// </summary>
        /// <remarks>
        /// This overload of the method overrides the <see cref="IBaseResponse.ErrorDescriptor"/> of <paramref name="other"/> with the contents of <paramref name="errorDescriptor"/>.
        /// </remarks>
        public static Response<TResult> CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response<TResult> { Succeeded = false, Result = default, ErrorDescriptor = other.ErrorDescriptor };
            // The given descriptor replaces the one taken from other. Hint order is the formatted
            // message, other's hints, the request text, then the log messages as Info hints.
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(m => response.AppendInfo(m));
            return response;
        }

        #endregion

        #endregion
    }
}
