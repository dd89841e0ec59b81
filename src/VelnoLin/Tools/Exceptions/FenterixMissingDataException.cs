using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents an exception that is raised when required data is missing from a request,
    /// a data retrieval operation or from local storage.
    /// </summary>
    public class FenterixMissingDataException : FenterixBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingDataException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixMissingDataException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingDataException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public FenterixMissingDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingDataException"/> class with serialized data.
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
        protected FenterixMissingDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
