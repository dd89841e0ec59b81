using System;
using log4net;
using log4net.Core;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Bit flags; combine with | to request both stack trace and inner exceptions.
    /// </summary>
    public enum ExceptionLoggingFlags
    {
        /// <summary>
        /// simple exception logging (e.g. just exception message)
        /// </summary>
        None = 0x000,
        /// <summary>
        /// include stack trace
        /// </summary>
        IncludeStackTrace = 0x001,
        /// <summary>
        /// include inner exceptions if any exist
        /// </summary>
        IncludeInnerExceptions = 0x002
    }

    public static class LogHelper
    {
        public static Exception LogException(Exception ex, params string[] additionalMessages)
        {
            // The overloads below all default to Level.Error, no flags, and a logger named after
            // the exception type.
            return LogException(ex, null, Level.Error, ExceptionLoggingFlags.None, additionalMessages);
        }

        public static Exception LogException(Exception ex, ExceptionLoggingFlags flags, params string[] additionalMessages)
        {
            return LogException(ex, null, Level.Error, flags, additionalMessages);
        }

        public static Exception LogException(Exception ex, ILog logger, params string[] additionalMessages)
        {
            return LogException(ex, logger, Level.Error, ExceptionLoggingFlags.None, additionalMessages);
        }

        public static Exception LogException(Exception ex, ILog logger, ExceptionLoggingFlags flags, params string[] additionalMessages)
        {
            return LogException(ex, logger, Level.Error, flags, additionalMessages);
        }

        public static Exception LogException(Exception ex, Level logLevel, params string[] additionalMessages)
        {
            return LogException(ex, null, logLevel, ExceptionLoggingFlags.None, additionalMessages);
        }

        public static Exception LogException(Exception ex, Level logLevel, ExceptionLoggingFlags flags, params string[] additionalMessages)
        {
            return LogException(ex, null, logLevel, flags, additionalMessages);
        }

        /// <summary>
        /// Ziemlich primitive, aber sinnvolle Möglichkeit, Exceptions in eine Logdatei zu schreiben.
        /// </summary>
        /// <param name="ex">Exception, die geloggt werden soll</param>
        /// <param name="logger">Log-Objekt, auf das geloggt werden soll</param>
        /// <param name="logLevel">Loglevel, der verwendet werden soll</param>
        /// <param name="flags">Optionen ein-/ausschalten</param>
        /// <param name="additonalMessages">weitere Meldungen, die im Log erscheinen sollen</param>
        /// <returns>Die Exception, die übergeben wurde</returns>
        public static Exception LogException(Exception ex, ILog logger, Level logLevel, ExceptionLoggingFlags flags,
                                             params string[] additonalMessages)
        {
            // Falls back to a logger named after the exception type; a null ex throws here.
            if (logger == null)
            {
                logger = LogManager.GetLogger(ex.GetType());
            }

            // Passed to log4net as the caller boundary so location info points past this helper
            // instead of into it.
            Type localOwningType = typeof (LogHelper);

            // Passing the exception object lets log4net render it in full, including inner
            // exceptions; otherwise only the message is logged.
            if ((flags & ExceptionLoggingFlags.IncludeInnerExceptions) > 0)
            {
                logger.Logger.Log(localOwningType, logLevel, ex.Message, ex);
            }
            else
            {
                logger.Logger.Log(localOwningType, logLevel, ex.Message, null);
            }

            // Stacktrace?
            if ((flags & ExceptionLoggingFlags.IncludeStackTrace) > 0)
            {
                // Environment.StackTrace is the current call stack at the logging site, not the
                // stack stored in the exception.
                logger.Logger.Log(localOwningType, logLevel, "\r\n-- StackTrace --\r\n" + Environment.StackTrace, null);
            }

            // weitere Meldungen, falls welche angegeben wurden
            foreach (string localCurMsg in additonalMessages)
            {
                // Each message becomes its own log entry at the same level; an explicitly null
                // array throws here.
                logger.Logger.Log(localOwningType, logLevel, localCurMsg, null);
            }

            // Returned so callers can write "throw LogHelper.LogException(ex)".
            return ex;
        }
    }
}
