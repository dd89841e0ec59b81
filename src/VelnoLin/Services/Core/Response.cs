using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// The result of an operation or asynchronous method call.
    /// </summary>
    [DataContract]
    public class Response : IResponse, IBaseResponse
    {
        /// <summary>
        /// Creates an empty response whose hint list is ready for the Append methods.
        /// </summary>
        public Response()
        {
            Hints = new List<Hint>();
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(string failureMessage)
        {
            // Every factory sets Succeeded to false explicitly, so no result built here reports
            // success. Category is carried by each hint, not by Succeeded.
            var response = new Response { Succeeded = false };
            // A null, empty or whitespace failure message adds no hint, so the result can fail
            // with an empty Hints list.
            response.AppendError(failureMessage);

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(List<string> logMessages, string failureMessage)
        {
            // Order matters for readers of Hints: the failure message comes first, and the extra
            // log messages follow as Info hints.
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);

            // A null logMessages list is skipped. Each entry goes through AppendInfo, which drops
            // blank strings.
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(ErrorDescriptor errorDescriptor, string failureMessage)
        {
            // The descriptor is stored as given, including null. No message is derived from it.
            var response = new Response
            {
                Succeeded = false,
                ErrorDescriptor = errorDescriptor,
            };
            response.AppendError(failureMessage);

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(string failureMessage, params object[] args)
        {
            // Failure message and args go to string.Format. For example, "Order {0} not found"
            // with args { 42 } becomes "Order 42 not found".
            var response = new Response
            {
                Succeeded = false
            };

            // A placeholder index beyond args.Length makes string.Format throw FormatException, so
            // the factory throws rather than returning a result. Literal braces in the message
            // must be doubled.
            response.AppendError(failureMessage, args);

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage, args);

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response
            {
                Succeeded = false,
            };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, string failureMessage)
        {
            // The caller's message is the first Error hint, ahead of the exception's own messages.
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);

            // Each entry from ToLogMessageList becomes a separate Error hint in list order. Blank
            // entries are dropped by AppendError.
            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);
            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            // Log messages are appended last and tagged Info, so they follow all Error hints.
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
            {
                response.AppendError(message);
            }

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage, args);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IRequest request, string failureMessage)
        {
            // The request's log text is stored as an Error hint here, whereas AppendInfo(IRequest)
            // stores the same text as Info.
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IRequest request, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);
            response.AppendError(request.ToLogMessage());

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IRequest request, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };

            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IRequest request, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);
            response.AppendError(request.ToLogMessage());

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, string failureMessage)
        {
            // Resulting hint order is: failure message, exception messages, request log text, then
            // any log messages.
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            // The request is appended after the exception messages, so it ends the Error block.
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage);
            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage, args);

            foreach (var message in exception.ToLogMessageList())
            {
                response.AppendError(message);
            }

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(failureMessage, args);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="exception">The exception to log.</param>
        /// <param name="request">The original request, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(Exception exception, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            foreach (var m in exception.ToLogMessageList())
            {
                response.AppendError(m);
            }

            response.AppendError(request.ToLogMessage());

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        public static Response CreateErrorResponse(IBaseResponse other)
        {
            // The descriptor is taken from the earlier result. Its Succeeded value is ignored and
            // always replaced by false.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        public static Response CreateErrorResponse(IBaseResponse other, List<string> logMessages)
        {
            // Copied hints come first, then the new Info messages. No Error hint is added by this
            // overload.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor)
        {
            // The descriptor from the earlier result is set first and then replaced by the
            // argument on the next line.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            // The argument always wins, even when it is null. Passing null leaves the new result
            // with no descriptor, even if the earlier result had one.
            response.ErrorDescriptor = errorDescriptor;

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        public static Response CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, List<string> logMessages)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, string failureMessage)
        {
            // The new failure message is added before the copied hints, so it precedes the earlier
            // result's messages in Hints.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            // The descriptor argument overrides the one from the earlier result, including when
            // null.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));
            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            // Unlike the sibling overloads, this one copies the hints without the comment, but the
            // effect is the same. The copied hints follow the new failure message.
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, string failureMessage, params object[] args)
        {
            // Formatting happens before the hints are copied, so a FormatException leaves nothing
            // half-built to return.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request)
        {
            // With no failure message, the Error hints are the copied ones plus the request's log
            // text, which comes last.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            // The request log text is appended after the copied hints.
            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, List<string> logMessages)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));
            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor)
        {
            // The descriptor argument replaces the earlier result's descriptor, including when
            // null.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, string failureMessage)
        {
            // Order is: new failure message, copied hints, request log text.
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());

            return response;
        }

        /// <summary>
        /// Initializes an error response with the specified messages.
        /// </summary>
        /// <param name="other">The original response, where the failure occurred.</param>
        /// <param name="request">The source request for this response, where the failure occurred.</param>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        /// <param name="logMessages">A list of additional messages to log.</param>
        /// <param name="failureMessage">The description of the error.</param>
        /// <param name="args">Parameters required by the failureMessage message.</param>
        public static Response CreateErrorResponse(IBaseResponse other, IRequest request, ErrorDescriptor errorDescriptor, List<string> logMessages, string failureMessage, params object[] args)
        {
            var response = new Response { Succeeded = false, ErrorDescriptor = other.ErrorDescriptor };
            response.ErrorDescriptor = errorDescriptor;
            response.AppendError(failureMessage, args);

            // Copy any hints...
            other.Hints.ForEach(h => response.Hints.Add(h));

            response.AppendError(request.ToLogMessage());
            logMessages?.ForEach(l => response.AppendInfo(l));

            return response;
        }

        /// <summary>
        /// Serialized data members. The hints list and descriptor travel with the result.
        /// </summary>
        [DataMember]
        public bool Succeeded { get; set; }

        /// <summary>
        /// The setter is protected, so callers add through the Append methods rather than replacing
        /// the list. Serialization assigns it directly.
        /// </summary>
        [DataMember]
        public List<Hint> Hints { get; protected set; }

        [DataMember]
        public ErrorDescriptor ErrorDescriptor { get; set; }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="hint">A brief description of a process state, warning or warning condition.</param>
        IResponse IResponse.AppendHint(Hint hint)
        {
            // The explicit interface members forward to the public ones, which return Response so
            // chained calls keep the concrete type.
            return AppendHint(hint);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="hint">A brief description of a process state, warning or warning condition.</param>
        public Response AppendHint(Hint hint)
        {
            // A hint whose message is null, empty or whitespace is ignored rather than stored.
            if (string.IsNullOrWhiteSpace(hint.Message))
            {
                return this;
            }

            Hints.Add(hint);

            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="hints">Context information to be added to the result.</param>
        IResponse IResponse.AppendHint(IEnumerable<Hint> hints)
        {
            return AppendHint(hints);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="hints">Context information to be added to the result.</param>
        public Response AppendHint(IEnumerable<Hint> hints)
        {
            // A null sequence is a no-op.
            if (hints == null)
            {
                return this;
            }

            // Entries are added as they are, with no blank-message check, unlike the single-hint
            // overload.
            foreach (var logMessage in hints)
            {
                Hints.Add(logMessage);
            }

            return this;
        }

        /// <summary>
        /// Describe an informative event with additional context.
        /// </summary>
        /// <param name="message">A description of an event that occurred independent of the outcome of the operation.</param>
        IResponse IResponse.AppendInfo(string message)
        {
            return AppendInfo(message);
        }

        /// <summary>
        /// Describe an informative event with additional context.
        /// </summary>
        /// <param name="message">A description of an event that occurred independent of the outcome of the operation.</param>
        public Response AppendInfo(string message)
        {
            // Blank or whitespace messages are dropped.
            if (string.IsNullOrWhiteSpace(message))
            {
                return this;
            }

            // The one-argument Hint constructor is used for Info hints. HasInfoHints relies on
            // that category.
            Hints.Add(new Hint(message));
            return this;
        }

        /// <summary>
        /// Describe an informative event with additional context.
        /// </summary>
        /// <param name="messages">Context information to be added to the result.</param>
        IResponse IResponse.AppendInfo(IEnumerable<string> messages)
        {
            return AppendInfo(messages);
        }

        /// <summary>
        /// Describe an informative event with additional context.
        /// </summary>
        /// <param name="messages">Context information to be added to the result.</param>
        public Response AppendInfo(IEnumerable<string> messages)
        {
            if (messages == null)
            {
                return this;
            }

            foreach (var message in messages)
            {
                // Only null or empty entries are skipped here. A whitespace-only string is still
                // stored, unlike the single-message overload.
                if (!string.IsNullOrEmpty(message))
                {
                    Hints.Add(new Hint(message));
                }
            }

            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">A description of an event that occurred independent of the outcome of the operation.</param>
        /// <param name="args">Parameters required by the message.</param>
        IResponse IResponse.AppendInfo(string message, params object[] args)
        {
            return AppendInfo(message, args);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">A description of an event that occurred independent of the outcome of the operation.</param>
        /// <param name="args">Parameters required by the message.</param>
        public Response AppendInfo(string message, params object[] args)
        {
            // The blank check runs before formatting, so a blank template never reaches
            // string.Format.
            if (string.IsNullOrWhiteSpace(message))
            {
                return this;
            }

            // With null args the template is stored as written, and braces in it are kept
            // literally.
            if (args == null)
            {
                Hints.Add(new Hint(message));
                return this;
            }

            // An empty args array still goes through string.Format, so "{0}" with no args throws
            // FormatException, and a literal brace must be written as "{{".
            Hints.Add(new Hint(string.Format(message, args)));
            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="request">The request that may provide additional context.</param>
        IResponse IResponse.AppendInfo(IRequest request)
        {
            return AppendInfo(request);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="request">The request that may provide additional context.</param>
        public Response AppendInfo(IRequest request)
        {
            // A null request adds nothing and does not throw.
            if (request != null)
            {
                // Goes through the blank check, so an empty log text from the request adds no
                // hint.
                AppendInfo(request.ToLogMessage());
            }

            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">A terse description, likely to b used for high-level logging from the immediate caller.</param>
        IResponse IResponse.AppendWarning(string message)
        {
            return AppendWarning(message);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">A terse description, likely to b used for high-level logging from the immediate caller.</param>
        public Response AppendWarning(string message)
        {
            // Blank or whitespace warnings are dropped.
            if (string.IsNullOrWhiteSpace(message))
            {
                return this;
            }

            Hints.Add(new Hint(HintCategory.Warning, message));
            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="messages">Warning messages with more context.</param>
        IResponse IResponse.AppendWarning(IEnumerable<string> messages)
        {
            return AppendWarning(messages);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="messages">Warning messages with more context.</param>
        public Response AppendWarning(IEnumerable<string> messages)
        {
            if (messages == null)
            {
                return this;
            }

            foreach (var message in messages)
            {
                // Only null or empty entries are skipped, so whitespace-only warnings are stored.
                if (!string.IsNullOrEmpty(message))
                {
                    Hints.Add(new Hint(HintCategory.Warning, message));
                }
            }

            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">Info messages with more context.</param>
        /// <param name="args">Supporting information used to construct the message.</param>
        IResponse IResponse.AppendWarning(string message, params object[] args)
        {
            return AppendWarning(message, args);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">Info messages with more context.</param>
        /// <param name="args">Supporting information used to construct the message.</param>
        public Response AppendWarning(string message, params object[] args)
        {
            // With null args the template is stored verbatim without formatting.
            if (args == null)
            {
                if (!string.IsNullOrWhiteSpace(message))
                {
                    Hints.Add(new Hint(HintCategory.Warning, message));
                }

                return this;
            }

            // The blank check comes before formatting, so string.Format only sees non-blank
            // templates. Mismatched placeholders still throw FormatException.
            if (!string.IsNullOrWhiteSpace(message))
            {
                Hints.Add(new Hint(HintCategory.Warning, string.Format(message, args)));
            }

            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">A terse description, likely to b used for high-level logging from the immediate caller.</param>
        IResponse IResponse.AppendError(string message)
        {
            return AppendError(message);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">A terse description, likely to b used for high-level logging from the immediate caller.</param>
        public Response AppendError(string message)
        {
            // Blank or whitespace errors are dropped. The factories rely on this when a failure
            // message is omitted.
            if (string.IsNullOrWhiteSpace(message))
            {
                return this;
            }

            // Error hints are what HasErrorHints counts. Succeeded is not changed here, so
            // appending an error does not by itself mark the result failed.
            Hints.Add(new Hint(HintCategory.Error, message));
            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="messages">Warning messages with more context.</param>
        IResponse IResponse.AppendError(IEnumerable<string> messages)
        {
            return AppendError(messages);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="messages">Warning messages with more context.</param>
        public Response AppendError(IEnumerable<string> messages)
        {
            if (messages == null)
            {
                return this;
            }

            foreach (var message in messages)
            {
                // Only null or empty entries are skipped, so whitespace-only errors are stored.
                if (!string.IsNullOrEmpty(message))
                {
                    Hints.Add(new Hint(HintCategory.Error, message));
                }
            }

            return this;
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">An informational message with more context.</param>
        /// <param name="args">Supporting information used to construct the message.</param>
        IResponse IResponse.AppendError(string message, params object[] args)
        {
            return AppendError(message, args);
        }

        /// <summary>
        /// Add context information to the result.
        /// </summary>
        /// <param name="message">An informational message with more context.</param>
        /// <param name="args">Supporting information used to construct the message.</param>
        public Response AppendError(string message, params object[] args)
        {
            // With null args the template is stored verbatim without formatting.
            if (args == null)
            {
                if (!string.IsNullOrWhiteSpace(message))
                {
                    Hints.Add(new Hint(HintCategory.Error, message));
                }

                return this;
            }

            // For example, "Step {0} of {1} failed" with { 2, 5 } becomes "Step 2 of 5 failed". A
            // missing argument throws FormatException.
            if (!string.IsNullOrWhiteSpace(message))
            {
                Hints.Add(new Hint(HintCategory.Error, string.Format(message, args)));
            }

            return this;
        }

        /// <summary>
        /// Add information from an exception to the result
        /// </summary>
        /// <param name="ex">An error to capture context information from.</param>
        IResponse IResponse.AppendError(Exception ex)
        {
            return AppendError(ex);
        }

        /// <summary>
        /// Add information from an exception to the result
        /// </summary>
        /// <param name="exception">An error to capture context information from.</param>
        public Response AppendError(Exception exception)
        {
            // Each exception message becomes its own Error hint through the blank-filtering
            // AppendError.
            foreach (var message in exception.ToLogMessageList())
            {
                AppendError(message);
            }

            return this;
        }

        /// <summary>
        /// Sets the details of the error that has occurred.
        /// </summary>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        IResponse IResponse.SetErrorDescriptor(ErrorDescriptor errorDescriptor)
        {
            return SetErrorDescriptor(errorDescriptor);
        }

        /// <summary>
        /// Sets the details of the error that has occurred.
        /// </summary>
        /// <param name="errorDescriptor">An object providing more detail about the error.</param>
        public Response SetErrorDescriptor(ErrorDescriptor errorDescriptor)
        {
            // Replaces any existing descriptor. Null clears it. Succeeded is left unchanged.
            this.ErrorDescriptor = errorDescriptor;
            return this;
        }

        /// <summary>
        /// Returns true if further contextual information is available for the result.
        /// </summary>
        public bool HasContext()
        {
            // Context is defined as the presence of any hint, whatever its category.
            return HasHints();
        }

        /// <summary>
        /// Returns true if any contextual information is available for the response.
        /// </summary>
        public bool HasHints()
        {
            // Counts every category, so a result with only Info hints still returns true.
            return Hints.Count > 0;
        }

        /// <summary>
        /// Returns true if any information managed by the object is tagged with a category value of HintCategory.Info.
        /// </summary>
        public bool HasInfoHints()
        {
            // Matches by category only. Hints built with the one-argument constructor are the Info
            // ones this finds.
            return Hints.Any(h => h.Category == HintCategory.Info);
        }

        /// <summary>
        /// Returns true if any information managed by the object is tagged with a category value of HintCategory.Warning.
        /// </summary>
        public bool HasWarningHints()
        {
            return Hints.Any(h => h.Category == HintCategory.Warning);
        }

        /// <summary>
        /// Returns true if any information managed by the object is tagged with a category value of HintCategory.Error.
        /// </summary>
        public bool HasErrorHints()
        {
            return Hints.Any(h => h.Category == HintCategory.Error);
        }

        /// <summary>
        /// Copy result details and context from another object that implements IBaseResponse.
        /// </summary>
        /// <param name="other">An instance of IBaseResponse to copy from.</param>
        public IResponse CopyFrom(IBaseResponse other)
        {
            // Succeeded is overwritten with the other result's value, so a failed result can
            // become successful and vice versa.
            Succeeded = other.Succeeded;

            // Hints are appended to the existing ones, not replacing them. They go through
            // AppendHint, so hints with blank messages are not copied.
            other.Hints.ForEach(h => this.AppendHint(h));

            // The descriptor is replaced unconditionally, and a null one from the other result
            // clears this one.
            this.ErrorDescriptor = other.ErrorDescriptor;

            return this;
        }
    }
}
