using System;

using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace SIDEXISNG
{
    /// <summary>
    /// Exception wrappers to handle exceptions safely on the COM side.
    /// </summary>
    internal static class CatchAllExtensions
    {
        /// <summary>
        /// Executes a functional block, provides a fallback value in the event that catchable exceptions are raised.
        /// </summary>
        /// <typeparam name="T">The return type of the facade function.</typeparam>
        /// <param name="inner">The functional block to execute.</param>
        /// <param name="fallbackValue">The value that should be returned by this function if catchable exceptions are raised.</param>
        /// <returns>The result of the functional block or the provided fallback value.</returns>
        public static T CatchAll<T>(this Func<T> inner, T fallbackValue, ILogger logger)
        {
            // Every exception becomes the fallback value, so a COM caller never sees a failure.
            // The exception is recorded only as a Debug log line.
            try
            {
                return inner.Invoke();
            }
            catch (ArgumentException)
            {
                // Any ArgumentException, including ArgumentNullException, is logged with this
                // fixed message, and its details are not written.
                logger.Debug("Key not found!");
                return fallbackValue;
            }
            catch (Exception exception)
            {
                logger.Debug($"Exception: {exception}");
                return fallbackValue;
            }
        }

        /// <summary>
        /// Executes a functional block, provides a fallback value in the event that catchable exceptions are raised.
        /// </summary>
        /// <param name="inner">The functional block to execute.</param>
        /// <param name="successReturn">The value that should be returned by this function if the execution went as expected.</param>
        /// <param name="failureReturn">The value that should be returned by this function if catchable exceptions are raised.</param>
        /// <returns>The result of the functional block or the provided fallback value.</returns>
        public static T CatchAllAndProvideErrorCode<T>(this Action inner, T successReturn, T failureReturn, ILogger logger)
        {
            // The caller only learns success or failure through the two return values. The
            // exception itself goes only to the Debug log.
            try
            {
                inner.Invoke();
                return successReturn;
            }
            catch (Exception exception)
            {
                logger.Debug($"\tException: {exception}");
                return failureReturn;
            }
        }
    }
}
