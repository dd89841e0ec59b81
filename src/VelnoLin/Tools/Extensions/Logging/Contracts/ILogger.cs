using System;

namespace VelnoLin.Tools.Extensions.Logging.Contracts
{
    /// <summary>
    /// A named logger, handed out by <see cref="ILoggerService"/>; the log4net LoggerAdapter
    /// forwards each call to its log4net logger.
    /// </summary>
    public interface ILogger
    {
        void Debug(object message);
        void Debug(object message, Exception exception);
        void DebugFormat(string format, object arg0);
        void DebugFormat(string format, object arg0, object arg1);
        void DebugFormat(string format, object arg0, object arg1, object arg2);
        void DebugFormat(string format, params object[] args);

        void Info(object message);
        void Info(object message, Exception exception);
        void InfoFormat(string format, object arg0);
        void InfoFormat(string format, object arg0, object arg1);
        void InfoFormat(string format, object arg0, object arg1, object arg2);
        void InfoFormat(string format, params object[] args);

        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormat(string format, object arg0);
        void WarnFormat(string format, object arg0, object arg1);
        void WarnFormat(string format, object arg0, object arg1, object arg2);
        void WarnFormat(string format, params object[] args);

        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, object arg0);
        void ErrorFormat(string format, object arg0, object arg1);
        void ErrorFormat(string format, object arg0, object arg1, object arg2);
        void ErrorFormat(string format, params object[] args);

        /// <summary>
        /// Logs the message at Info level.
        /// </summary>
        void Log(string message);

        /// <summary>
        /// Logs the exception's message with the exception at Error level.
        /// </summary>
        void Log(Exception exception);

        void LogError(string message);

        /// <summary>
        /// Logs the lines as one message, one line each, with the exception at Error level.
        /// </summary>
        void ErrorMultiline(string[] lines, Exception exception);
    }
}
