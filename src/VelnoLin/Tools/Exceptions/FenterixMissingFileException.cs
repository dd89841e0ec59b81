using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents the exception that is thrown when an attempt to access a file that does not
    /// exist on disk fails.
    /// </summary>
    public class FenterixMissingFileException : FenterixMissingDataException
    {
        private string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFileException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixMissingFileException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFileException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public FenterixMissingFileException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFileException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="path">The path to the file that cannot be found.</param>
        public FenterixMissingFileException(string message, string path) : this(message, null, path)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFileException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="path">The path to the resource that cannot be found.</param>
        public FenterixMissingFileException(string message, Exception innerException, string path) : base(message, innerException)
        {
            // Only this constructor takes a path; the other constructors leave it null until the
            // Path setter assigns one.
            _path = path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFileException"/> class with serialized data.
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
        protected FenterixMissingFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The "Path" name must match the entry written in GetObjectData; a null path
            // round-trips as null and then leaves Message without a path suffix.
            _path = (string)info.GetValue("Path", typeof(string));
        }

        /// <summary>
        /// Gets or sets the path of the resource that caused the error.
        /// </summary>
        public string Path
        {
            get { return _path; }
            // The path can be changed after construction, and Message is built on every read, so a
            // later change shows in the next Message value.
            set { _path = value; }
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            get
            {
                var baseMessage = base.Message;

                // A null or empty path adds nothing, so the message is exactly the base message in
                // that case.
                if (string.IsNullOrEmpty(Path))
                    return baseMessage;

                // When the base message is empty but a path is set, the resource text stands in
                // for it so the message never starts with a bare path suffix; for example, a path
                // of "a.txt" gives that resource text followed by " (Path: a.txt)".
                return string.IsNullOrEmpty(baseMessage)
                    ? ExceptionResources.FenterixMissingFileException_Message + $" (Path: {Path})"
                    : base.Message + $" (Path: {Path})";
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with 
        /// information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized 
        /// object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual 
        /// information about the source or destination.</param>
        ///
        /// <exception cref="ArgumentNullException">
        ///   The <paramref name="info"/> parameter is a null reference.
        /// </exception>
        /// 
        /// <exception cref="System.Security.SecurityException">
        ///   The caller does not have the required permission.
        /// </exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first; the path is then stored under "Path", the name the
            // serialization constructor reads back.
            base.GetObjectData(info, context);

            info.AddValue("Path", _path);
        }
    }
}
