using System;
using System.Diagnostics;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Infrastructure.Advanced.ShareManagement
{
    /// <summary>
    ///     The class <see cref="VerboseExecution" />.
    /// </summary>
    /// <remarks>
    ///     This can be used to encapsulate share creation commands for <em>Samba</em> or <em>Windows</em>
    ///     with detailed logging at <c>INFO</c> level.
    /// </remarks>
    public class VerboseExecution
    {
        private readonly ILogger _logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="VerboseExecution" /> class with logging capabilities.
        /// </summary>
        /// <param name="logger">
        ///     A <see cref="ILogger" />.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     If the argument <paramref name="logger" /> was <c>null</c>.
        /// </exception>
        public VerboseExecution(ILogger logger)
        {
            // The logger is required because every overload writes one start and one end entry per
            // call.
            _logger = logger ?? throw new ArgumentNullException("logger");
        }


        /// <summary>
        ///     Execute the provided <see cref="Action" />.
        /// </summary>
        /// <param name="action">
        ///     The <see cref="Action" /> to do.
        /// </param>
        /// <param name="actionDescription">
        ///     A human-readable description of what the <see cref="Action" /> parameter is doing.
        /// </param>
        public void DoExecute(Action action, string actionDescription)
        {
            // The start entry is written before the stopwatch starts, so the time spent logging it
            // is not included in the reported milliseconds.
            _logger.Info("Start execution of action='" + actionDescription + "'...");
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                action();
            }
            finally
            {
                // Being in finally, the end entry is written even when the action throws; the
                // exception still propagates, and the elapsed time then runs up to the point of
                // failure.
                _logger.Info(string.Format("End execution of {0}='{1}'. - Elapsed time={2}[ms].", "action", actionDescription,
                    stopwatch.ElapsedMilliseconds));
            }
        }

        /// <summary>
        ///     Execute the provided <see cref="Func{TResult}" />.
        /// </summary>
        /// <param name="func">
        ///     The <see cref="Func{TResult}" /> to do.
        /// </param>
        /// <param name="actionDescription">
        ///     A human-readable description of what the <see cref="Func{TResult}" /> parameter is doing.
        /// </param>
        /// <typeparam name="T">
        ///     The return type of <paramref name="func" />.
        /// </typeparam>
        /// <returns>
        ///     The result of <paramref name="func" />.
        /// </returns>
        public T DoExecute<T>(Func<T> func, string actionDescription)
        {
            _logger.Info("Start execution of func='" + actionDescription + "'.");
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                // The value is produced before finally runs, so the end entry is logged after func
                // returns but before the caller receives the result.
                return func();
            }
            finally
            {
                _logger.Info(string.Format("End execution of {0}='{1}'. - Elapsed time={2}[ms].", "func", actionDescription,
                    stopwatch.ElapsedMilliseconds));
            }
        }

        /// <summary>
        ///     Execute the provided <see cref="Func{TResult}" />.
        /// </summary>
        /// <param name="asyncFunc">
        ///     The <see cref="Func{TResult}" /> (which can be executed asynchronously) to execute.
        /// </param>
        /// <param name="actionDescription">
        ///     A human-readable description of what the <see cref="Func{TResult}" /> parameter is doing.
        /// </param>
        public async Task DoExecuteAsync(Func<Task> asyncFunc, string actionDescription)
        {
            // This entry is logged synchronously before asyncFunc is called; if asyncFunc throws
            // before returning a task, the exception is placed in the returned task and the end
            // entry is still written.
            _logger.Info("Start execution of asyncFunc='" + actionDescription + "'.");
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                // With ConfigureAwait(false) the continuation is not posted back to a captured
                // context, so the end entry may be written on a thread-pool thread.
                await asyncFunc().ConfigureAwait(false);
            }
            finally
            {
                _logger.Info(string.Format("End execution of {0}='{1}'. - Elapsed time={2}[ms].", "asyncFunc",
                    actionDescription, stopwatch.ElapsedMilliseconds));
            }
        }

        /// <summary>
        ///     Execute the provided <see cref="Func{TResult}" />.
        /// </summary>
        /// <param name="asyncFunc">
        ///     The <see cref="Func{TResult}" /> (which can be executed asynchronously) to execute.
        /// </param>
        /// <param name="actionDescription">
        ///     A human-readable description of what the <see cref="Func{TResult}" /> parameter is doing.
        /// </param>
        /// <typeparam name="T">
        ///     The return type of <paramref name="asyncFunc" />.
        /// </typeparam>
        /// <returns>
        ///     The result of <paramref name="asyncFunc" />.
        /// </returns>
        public async Task<T> DoExecuteAsync<T>(Func<Task<T>> asyncFunc, string actionDescription)
        {
            _logger.Info("Start execution of asyncFunc='" + actionDescription + "'.");
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                // Awaiting here, rather than returning the task directly, keeps the finally block
                // open until the result is available, so the elapsed time covers the whole
                // asynchronous work.
                return await asyncFunc().ConfigureAwait(false);
            }
            finally
            {
                _logger.Info(string.Format("End execution of {0}='{1}'. - Elapsed time={2}[ms].", "asyncFunc",
                    actionDescription,
                    stopwatch.ElapsedMilliseconds));
            }
        }
    }
}
