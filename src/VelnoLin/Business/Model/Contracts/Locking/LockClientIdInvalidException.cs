using System;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Indicates the client id of the PMS has not been set, or is not considered valid.
    /// </summary>
    public class LockClientIdInvalidException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LockClientIdInvalidException"/> class.
        /// </summary>
        /// <param name="message">The message of the <see cref="LockClientIdInvalidException"/>.</param>
        public LockClientIdInvalidException(string message)
            : base(message)
        {
        }
    }
}
