using System;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when the underlying WorkerThread has cancelled it's operation or queue.
    /// </summary>
    [Serializable]
    public class FenterixWorkerThreadCancelException : FenterixBaseException
    {
        /// <summary>
        /// Create a new exception of this type for a cancelled operation.
        /// </summary>
        public FenterixWorkerThreadCancelException()
            : base("The operation of the worker thread was cancelled.")
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixWorkerThreadCancelException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixWorkerThreadCancelException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
