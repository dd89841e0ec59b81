using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Specifies that data is invalid. For example, detection of an invalid data transfer,
    /// duplicate data entered, or data set is corrupted.
    /// </summary>
    public class FenterixInvalidDataException : FenterixBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidDataException"/> class with no message.
        /// </summary>
        public FenterixInvalidDataException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidDataException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixInvalidDataException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidDataException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public FenterixInvalidDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidDataException"/> class with serialized data.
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
        protected FenterixInvalidDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
