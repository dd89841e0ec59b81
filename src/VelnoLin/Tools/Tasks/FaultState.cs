using System;

namespace VelnoLin.Tools.Tasks
{
    /// <summary>
    /// A struct that represents faulted or OK state.
    /// </summary>
    public partial struct FaultState
    {
        /// <summary>
        /// A default FaultState is not faulted and has a null exception, matching Valid().
        /// </summary>
        private readonly bool _isFaulted;
        private readonly Exception _exception;

        private FaultState(bool isFaulted, Exception exception)
        {
            _isFaulted = isFaulted;
            _exception = exception;
        }

        public bool IsFaulted => _isFaulted;
        public Exception Exception => _exception;

        /// <summary>
        /// Returns a faulted state.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static FaultState Faulted(Exception e) => new FaultState(true, e);

        /// <summary>
        /// Returns an ok "unfaulted" state.
        /// </summary>
        /// <returns></returns>
        public static FaultState Valid() => new FaultState(false, null);
    }
}
