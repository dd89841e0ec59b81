/*
 * Declares a separate catchable exception type with the usual four constructors, none of which
 * adds state or validation beyond Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    [Serializable]
    public class ServiceProfilePasswordChangeException : Exception
    {
        public ServiceProfilePasswordChangeException()
        {
        }

        public ServiceProfilePasswordChangeException(string message)
            : base(message)
        {
        }

        public ServiceProfilePasswordChangeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor that delegates state restoration to Exception; without it,
        /// [Serializable] instances could not be deserialized.
        /// </summary>
        public ServiceProfilePasswordChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
