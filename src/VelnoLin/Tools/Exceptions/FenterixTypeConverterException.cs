using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when the underlying TypeConverter is invalid or an instance of the type cannot be found.
    /// </summary>
    public class FenterixTypeConverterException : FenterixBaseException
    {
        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixTypeConverterException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixTypeConverterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor, passing the stored message and inner exception to the base.
        /// The class has no [Serializable] attribute, so formatters will not serialize this type by
        /// default even though this constructor exists.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixTypeConverterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
