using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents an exception that occurs when duplicate data is detected.
    /// </summary>
    [Serializable]
    public class FenterixDuplicateDataException : FenterixBaseException
    {
        private int? _key;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDuplicateDataException"/> class.
        /// </summary>
        /// <param name="key">The key of the item that caused the issue.</param>
        public FenterixDuplicateDataException(int key)
        {
            // Only this constructor sets a key, and it passes no message to the base, so Message
            // falls back to the base default text with the key appended.
            _key = key;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDuplicateDataException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FenterixDuplicateDataException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDuplicateDataException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public FenterixDuplicateDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixDuplicateDataException"/> class with serialized data.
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
        protected FenterixDuplicateDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The "Key" entry must match the name written in GetObjectData; reading it back as a
            // nullable int keeps a missing key as null rather than zero.
            _key = (int?)info.GetValue("Key", typeof(int?));
        }

        /// <summary>
        /// Gets the key of the item that caused the error.
        /// </summary>
        public int? Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            get
            {
                int? key = Key;

                // The suffix is added only when a key was given, so a key of 0 still shows as
                // "(Key: 0)" while a null key leaves the message unchanged.
                return key.HasValue ? base.Message + $" (Key: {key})" : base.Message;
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
            // The base data is written first so the class name, message and inner exception are
            // stored before the extra key entry.
            base.GetObjectData(info, context);

            // Writing a null key is allowed; the serialization constructor reads it back as a
            // nullable int, so both sides must keep the same type and name.
            info.AddValue("Key", _key);
        }
    }
}
