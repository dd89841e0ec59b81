using System;
using System.Collections.Generic;
using System.Threading;

namespace VelnoLin.Infrastructure.Core;

public abstract class RetryHandler
{
    /// <summary>
    /// The method is always called at least once, even when the timeout is zero. It retries with no
    /// pause between calls and measures elapsed time with the local clock.
    /// </summary>
    public static bool TryUntilTrue(Func<bool> method, TimeSpan timeout)
    {
        DateTime start = DateTime.Now;

        do
        {
            if (method())
            {
                return true;
            }

            var timePassed = DateTime.Now.Subtract(start);

            // One last call can still begin when the elapsed time is exactly equal to the timeout.
            if (timePassed.TotalMilliseconds <= timeout.TotalMilliseconds) continue;

            break;
        } while (true);
            
        return false;
    }

    /// <summary>
    /// Retries the given operation using delay time factor.
    /// </summary>
    /// <param name="maxAttemptCount">Maximum number of attempt.</param>
    /// <param name="delay">Delay to invoke the operation.</param>
    /// <param name="delayFactor">Delay factor to use when invoking the given operation.</param>
    /// <param name="operation">Operation to invoke.</param>
    /// <param name="cancellationToken">Retry cancellation.</param>
    public static void Retry(int maxAttemptCount, TimeSpan delay, int delayFactor, Action operation, CancellationToken cancellationToken)
    {
        Retry<object>(
            maxAttemptCount,
            delay,
            delayFactor,
            () =>
            {
                operation();

                return null;
            },
            cancellationToken);
    }

    /// <summary>
    /// Retries the given operation using delay time factor.
    /// </summary>
    /// <typeparam name="T">Type to return by the given operation.</typeparam>
    /// <param name="maxAttemptCount">Maximum number of attempt.</param>
    /// <param name="delay">Delay to invoke the operation.</param>
    /// <param name="delayFactor">Delay factor to use when invoking the given operation.</param>
    /// <param name="operation">Operation to invoke.</param>
    /// <param name="cancellationToken">Retry cancellation.</param>
    public static T Retry<T>(int maxAttemptCount, TimeSpan delay, int delayFactor, Func<T> operation, CancellationToken cancellationToken)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        var exceptions = new List<Exception>();
        var attemptCount = 0;

        do
        {
            try
            {
                // Cancellation is checked before each attempt and rethrown as is, so a cancelled
                // retry never becomes an AggregateException.
                cancellationToken.ThrowIfCancellationRequested();

                attemptCount++;

                return operation();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                exceptions.Add(exception);

                if (attemptCount < maxAttemptCount)
                {
                    // The wait grows linearly, not exponentially: with a 100 ms delay and a factor
                    // of 2 the waits are 200, 400 and 600 ms. There is no wait after the last
                    // attempt.
                    Thread.Sleep(TimeSpan.FromMilliseconds(delay.TotalMilliseconds * attemptCount * delayFactor));
                }
            }
        } while (attemptCount < maxAttemptCount);

        // Every failure is kept in attempt order in the aggregate. The message reports
        // maxAttemptCount even when fewer attempts were made.
        throw new AggregateException($"Retry failed after {maxAttemptCount} attempts!", exceptions);
    }
}
