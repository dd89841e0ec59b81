using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when the underlying implicit operator is invalid or an instance of the type cannot be found.
    /// </summary>
    public class FenterixCastException : FenterixBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixCastException"/> class with no message.
        /// </summary>
        public FenterixCastException()
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixCastException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixCastException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data when it crosses a serialization boundary.
        /// The class carries no [Serializable] attribute, so the runtime formatter will not pick
        /// this constructor up for this type on its own.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixCastException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
