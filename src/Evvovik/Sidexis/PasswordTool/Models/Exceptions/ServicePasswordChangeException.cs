/*
 * Declares its own exception type that adds no members; each of the four constructors hands its
 * arguments straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    [Serializable]
    public class ServicePasswordChangeException : Exception
    {
        public ServicePasswordChangeException()
        {
        }

        public ServicePasswordChangeException(string message)
            : base(message)
        {
        }

        public ServicePasswordChangeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets serialization rebuild an instance by passing info and context to the base
        /// constructor; pairs with [Serializable].
        /// </summary>
        public ServicePasswordChangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
