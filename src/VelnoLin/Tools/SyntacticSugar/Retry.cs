using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.SyntacticSugar
{
    /// <summary>
    /// Class to wrap action and handle continous retries
    /// </summary>
    public class Retry
    {
        /// <summary>
        /// Retry Execute Result action
        /// </summary>
        /// <typeparam name="TResult">Return Value Type</typeparam>
        /// <param name="action">Action to be executed</param>
        /// <param name="retryInterval">Retry interval</param>
        /// <param name="retryCount">Retry repeat</param>
        /// <param name="expectedResult">Final Expexted result</param>
        /// <param name="isExpectedResultEqual">Warper Epected result check equal and not equal flag</param>
        /// <param name="isSuppressException">Suppress exception until final retry</param>
        /// <returns>Returns last execute result</returns>
        public static TResult Execute<TResult>(Func<TResult> action, TimeSpan retryInterval, int retryCount, TResult expectedResult, bool isExpectedResultEqual = true, bool isSuppressException = true)
        {
            TResult result = default;
            bool isExpectedResult = false;
            List<Exception> exceptions = new List<Exception>();

            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    // No delay before the first attempt; retryCount attempts wait retryCount - 1
                    // intervals.
                    if (i > 0)
                    {
                        Thread.Sleep(retryInterval);
                    }

                    result = action();

                    if (isExpectedResultEqual)
                        isExpectedResult = EqualityComparer<TResult>.Default.Equals(result, expectedResult);
                    else
                        isExpectedResult = !EqualityComparer<TResult>.Default.Equals(result, expectedResult);

                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }

                // Sits outside the try so a throwing attempt simply moves on to the next one.
                if (isExpectedResult)
                    return result;
            }

            // Exceptions surface only when suppression is off and at least one attempt threw;
            // otherwise the last result is returned even if it never matched, or default when
            // every attempt threw or retryCount is zero or less.
            if (!isSuppressException && exceptions.Count > 0)
                throw new AggregateException(exceptions);

            return result;
        }

        /// <summary>
        /// Retry Execute Result action in async way
        /// </summary>
        /// <typeparam name="TResult">Result type</typeparam>
        /// <param name="action">Task to be executed</param>
        /// <param name="retryInterval">Retry interval</param>
        /// <param name="maxRetryAttempts">Retry repeat count</param>
        /// <returns>Return last execution result</returns>
        public static async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> action, TimeSpan retryInterval, int maxRetryAttempts, CancellationToken cancellationToken = default)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            List<Exception> exceptionList = new List<Exception>();

            // With maxRetryAttempts of zero or less no attempt runs and an empty
            // AggregateException is thrown.
            for (int i = 0; i < maxRetryAttempts; ++i)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (i > 0)
                {
                    await Task.Delay(retryInterval, cancellationToken).ConfigureAwait(false);
                }

                try
                {
                    return await action().ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    exceptionList.Add(ex);
                }
            }

            // Holds every attempt's exception in order, e.g. three failures with three attempts
            // give three inner exceptions.
            throw new AggregateException($"Retry limit reached after {maxRetryAttempts} attempts", exceptionList);
        }
    }
}
