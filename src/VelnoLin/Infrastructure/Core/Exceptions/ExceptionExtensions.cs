using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    ///   Extension methods for exceptions.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        ///   An exception in form of a log message.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static string ToLogMessage(this Exception exception)
        {
            // Entries from the outermost exception down through each inner one are joined with
            // single spaces, so the whole chain fits on one log line.
            return string.Join(" ", exception.ToLogMessageList());
        }

        /// <summary>
        ///   An exception in form of a log message.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="additionalMessage"></param>
        /// <returns></returns>
        public static string ToLogMessage(this Exception exception, string additionalMessage)
        {
            if (!string.IsNullOrWhiteSpace(additionalMessage))
            {
                // A null, empty or whitespace-only additional message is dropped, so the log text
                // never starts with a stray space.
                return additionalMessage + " " + exception.ToLogMessage();
            }
            return exception.ToLogMessage();
        }

        /// <summary>
        ///   An exception in form of a log message.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="additionalMessage"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string ToLogMessage(this Exception exception, string additionalMessage, params object[] args)
        {
            // The additional message is formatted with string.Format directly, so a bad format
            // string or missing argument throws here instead of producing log text.
            return ToLogMessage(exception, string.Format(additionalMessage, args));
        }

        /// <summary>
        ///   An exception in form of a list of log strings.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static IEnumerable<string> ToLogMessageList(this Exception exception)
        {
            // A null exception still yields one readable entry, so callers can log the result
            // without checking for null first.
            if (exception == null)
            {
                return new List<string>
                {
                    "Exception is null."
                };
            }
            var messages = new List<string>();
            // Walks InnerException until it is null; an exception with no inner one gives a list
            // of exactly one entry.
            for (Exception tmpEx = exception; tmpEx != null; tmpEx = tmpEx.InnerException)
            {
                // The full type name is kept because two exceptions with the same message can come
                // from different types.
                messages.Add(tmpEx.GetType().FullName + ": " + tmpEx.Message);
            }

            return messages;
        }

        /// <summary>
        ///   An exception in form of a list of log messages.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="additionalMessage"></param>
        /// <returns></returns>
        public static IEnumerable<string> ToLogMessageList(this Exception exception, string additionalMessage)
        {
            if (string.IsNullOrWhiteSpace(additionalMessage))
            {
                return exception.ToLogMessageList();
            }
            // The additional message always comes first, ahead of the outermost exception, so the
            // context reads before the cause.
            var logMessageList = new List<string>
            {
                additionalMessage
            };
            logMessageList.AddRange(exception.ToLogMessageList());
            return logMessageList;
        }

        /// <summary>
        ///   An exception in form of a list of log messages.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="additionalMessage"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IEnumerable<string> ToLogMessageList(this Exception exception, string additionalMessage, params object[] args)
        {
            // This overload formats with string.Format, not the tolerant helper, so a format error
            // surfaces to the caller.
            return exception.ToLogMessageList(string.Format(additionalMessage, args));
        }
    }
}
