/*
 * Forwards each log level to the wrapped logger. Overloads taking arguments go to the Format
 * variants, so the message is treated as a format string. Overloads taking an exception pass the
 * message and exception straight through.
 */
using Evvovik.Api.Common.V2.CoreServices;

namespace Evvovik.Api.Common.V2.Internal.CoreServices
{
    internal class Logger : ILogger
    {
        private readonly VelnoLin.Tools.Extensions.Logging.Contracts.ILogger _inner;

        public Logger(VelnoLin.Tools.Extensions.Logging.Contracts.ILogger inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// A call with an Exception as its second argument binds to the exception overload, not to
        /// this params form, because C# prefers a match that doesn't need params expansion.
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            _inner.DebugFormat(message, args);
        }

        public void Debug(string message, System.Exception exception)
        {
            _inner.Debug(message, exception);
        }

        public void Info(string message, params object[] args)
        {
            _inner.InfoFormat(message, args);
        }

        public void Info(string message, System.Exception exception)
        {
            _inner.Info(message, exception);
        }

        public void Warn(string message, params object[] args)
        {
            _inner.WarnFormat(message, args);
        }

        public void Warn(string message, System.Exception exception)
        {
            _inner.Warn(message, exception);
        }

        public void Error(string message, params object[] args)
        {
            _inner.ErrorFormat(message, args);
        }

        public void Error(string message, System.Exception exception)
        {
            _inner.Error(message, exception);
        }
    }
}
