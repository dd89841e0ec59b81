using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    ///   An exception to mark messages from asserts.
    ///   It should not be catched, but shows an problem in the code.
    /// </summary>
    [Serializable]
    public class FenterixAssertionFailedException : FenterixBaseException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FenterixAssertionFailedException() : base("An assertion failed.")
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message"></param>
        public FenterixAssertionFailedException(string message) : base(message)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public FenterixAssertionFailedException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.SecurityCritical]
        protected FenterixAssertionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
