using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents an exception that occurs when data cannot be deleted, such as the desired 
    /// resource already being deleted, read-only restrictions or because the operation is
    /// not supported.
    /// </summary>
    public class FenterixDeleteException : FenterixBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDeleteException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixDeleteException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDeleteException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public FenterixDeleteException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDeleteException"/> class with serialized data.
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
        protected FenterixDeleteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
