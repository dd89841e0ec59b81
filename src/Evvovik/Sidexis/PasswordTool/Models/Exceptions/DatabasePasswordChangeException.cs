/*
 * Declares its own catchable exception type; each constructor only passes its arguments to
 * Exception, adding no fields or checks.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    [Serializable]
    public class DatabasePasswordChangeException : Exception
    {
        public DatabasePasswordChangeException()
        {
        }

        public DatabasePasswordChangeException(string message)
            : base(message)
        {
        }

        public DatabasePasswordChangeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used during deserialization to restore base Exception state; without it, the
        /// [Serializable] marking could not round-trip instances.
        /// </summary>
        public DatabasePasswordChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
