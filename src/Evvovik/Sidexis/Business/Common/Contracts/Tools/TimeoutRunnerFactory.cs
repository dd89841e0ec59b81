using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Tools
{
    /// <summary>
    /// Creates the <see cref="TimeoutRunner"/>s with which models coalesce their update requests.
    /// </summary>
    public class TimeoutRunnerFactory
    {
        /// <param name="callback">The update to run.</param>
        /// <param name="timeout">Milliseconds without a further request before the update runs.</param>
        /// <param name="maxDelay">Milliseconds an update may be put off at most; negative for no limit.</param>
        public TimeoutRunner Create(Action callback, int timeout, int maxDelay)
        {
            return new TimeoutRunner(callback, timeout, maxDelay);
        }
    }
}
