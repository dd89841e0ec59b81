using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents an exception that is thrown when an operation is not valid.
    /// </summary>
    public class FenterixInvalidOperationException : FenterixBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidOperationException"/> class with no message.
        /// </summary>
        public FenterixInvalidOperationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidOperationException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixInvalidOperationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidOperationException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public FenterixInvalidOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidOperationException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        ///
        /// <exception cref="ArgumentNullException">
        ///   The <paramref name="info"/> parameter is null.
        /// </exception>
        ///
        /// <exception cref="SerializationException">
        ///   The class name is null or <see cref="P:System.Exception.HResult" /> is zero (0).
        /// </exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixInvalidOperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
