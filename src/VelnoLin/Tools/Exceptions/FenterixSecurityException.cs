using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when the underlying Cryptography operation encounters an error.
    /// </summary>
    public class FenterixSecurityException : FenterixBaseException
    {
        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixSecurityException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixSecurityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data. The class has no [Serializable] attribute,
        /// so formatters will not serialize this type by default even though this constructor
        /// exists.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixSecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
