using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

#pragma warning disable 1591

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception will be thrown when a translation for an enum value has not been defined. 
    /// </summary>
    public class FenterixTranslationNotDefinedForEnumValueException : FenterixBaseException
    {
        /// <summary>
        /// The message should name the enum value whose translation is missing, because no other
        /// data is stored with this exception.
        /// </summary>
        public FenterixTranslationNotDefinedForEnumValueException(string message) : base(message)
        {
        }

        public FenterixTranslationNotDefinedForEnumValueException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization may only run for callers that have permission to use serialization
        /// formatters.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixTranslationNotDefinedForEnumValueException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
