using VelnoLin.Tools.Properties;
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception that the given folder-path does not exist.
    /// </summary>
    public class FenterixMissingFolderException : FenterixMissingDataException
    {
        #region Properties

        /// <summary>
        /// The setter lets the path be set or changed after construction, so Message reflects
        /// whatever value it holds when read.
        /// </summary>
        private string _path;

        /// <summary>
        /// Path to the missing folder.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFolderException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixMissingFolderException(string message) : base(message)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFolderException"/> class with a specified error message and the path.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="path">The missing path.</param>
        public FenterixMissingFolderException(string message, string path) : base(message)
        {
            _path = path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFolderException"/> class with a specified error message and a reference to the inner exception that is the
        /// cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not <see langword="null"/>, the current exception
        /// is raised in a catch block that handles the inner exception.</param>
        public FenterixMissingFolderException(string message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFolderException"/> class with a specified error message and a reference to the inner exception and the path.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not <see langword="null"/>, the current exception
        /// is raised in a catch block that handles the inner exception.</param>
        /// <param name="path">The missing path.</param>
        public FenterixMissingFolderException(string message, Exception innerException, string path) : base(message, innerException)
        {
            _path = path;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixMissingFolderException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> object that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info"/> parameter is <see langword="null"/>.</exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="Exception.HResult"/> is zero (0).</exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixMissingFolderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key "Path" must match the one written in GetObjectData, or deserializing throws
            // a SerializationException because the entry is not found. A null path round-trips as
            // null.
            _path = (string)info.GetValue("Path", typeof(string));
        }

        #endregion

        #region Methods

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Base data is written first so the standard exception fields stay intact. Renaming
            // this key breaks the serialization constructor and any peer process that still reads
            // the old name.
            info.AddValue("Path", _path);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="Exception.Message"/> and some additional information.
        /// </summary>
        /// <remarks>
        /// This property overrides <see cref="VelnoLin.Infrastructure.Core.Exceptions.FenterixBaseException.Message"/> and shows <see cref="Path"/> as well.
        /// </remarks>
        public override string Message
        {
            get
            {
                string message = ExceptionResources.FenterixMissingFolderException_Message;
                // An empty path counts as absent, so a path of "" falls through to the message
                // without the path suffix.
                if (string.IsNullOrEmpty(Path))
                {
                    if (InnerException != null)
                    {
                        // With no path but an inner exception, the caller's own message is kept,
                        // since it likely explains the cause better than the fixed resource text.
                        return base.Message;
                    }
                    else
                    {
                        // With neither a path nor an inner exception, the message passed to the
                        // constructor is ignored and the fixed resource text is returned instead.
                        return message;
                    }
                }
                else
                {
                    // The caller's message is always replaced by the resource text here, e.g. a
                    // path of C:\data gives "<resource text> (Path: C:\data)".
                    return string.Format("{0} (Path: {1})", message, Path);
                }
            }
        }

        #endregion
    }
}
