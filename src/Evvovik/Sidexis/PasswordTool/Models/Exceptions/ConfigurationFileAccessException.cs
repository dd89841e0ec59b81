/*
 * Declares a distinct exception type that callers can catch on its own, with the four usual
 * Exception constructors, each simply forwarding to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.PasswordTool.Models.Exceptions
{
    [Serializable]
    public class ConfigurationFileAccessException : Exception
    {
        public ConfigurationFileAccessException()
        {
        }

        public ConfigurationFileAccessException(string message)
            : base(message)
        {
        }

        public ConfigurationFileAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds message and inner exception from SerializationInfo; [Serializable] needs this
        /// constructor to deserialize instances.
        /// </summary>
        public ConfigurationFileAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
