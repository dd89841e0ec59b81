/*
 * Declares a dedicated exception type carrying only base Exception data; constructors cover none,
 * message only, message with cause, and serialized state.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    [Serializable]
    public class ServiceOperationException : Exception
    {
        public ServiceOperationException()
        {
        }

        public ServiceOperationException(string message)
            : base(message)
        {
        }

        public ServiceOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores message, cause and stack data from serialized form, which the [Serializable]
        /// attribute requires for round-tripping.
        /// </summary>
        public ServiceOperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
