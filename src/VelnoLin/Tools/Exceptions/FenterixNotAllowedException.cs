using VelnoLin.Tools.Properties;
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception that some action or operation is not allowed.
    /// </summary>
    public class FenterixNotAllowedException : FenterixBaseException
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixNotAllowedException"/> class.
        /// </summary>
        public FenterixNotAllowedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixNotAllowedException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixNotAllowedException(string message) : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixNotAllowedException"/> class with a specified error message and a reference to the inner exception that is the
        /// cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not <see langword="null"/>, the current exception
        /// is raised in a catch block that handles the inner exception.</param>
        public FenterixNotAllowedException(string message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixNotAllowedException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is <see langword="null"/>.</exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="Exception.HResult"/> is zero (0).</exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        #endregion
    }
}
