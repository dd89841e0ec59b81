using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// A serializable exception in case the password does not meet the policy criteria 
    /// or another reason to prevent the password to be used for setting or changing.
    /// </summary>
    [Serializable()]
    public class PasswordPolicyException : Exception
    {
        /// <summary>
        /// Keeps the exact Netapi32 status, so callers can tell a refused call from a password that
        /// fails the rules, for example one too short or already in the history.
        /// </summary>
        NET_API_STATUS _statusCode;
        
        
        /// <summary>
        /// Gets or sets the error that occurred when validating the password.
        /// </summary>
        /// <value>Status code in the form of <see cref="NET_API_STATUS"/>.</value>
        /// <remarks>Contains Windows API error values.</remarks>
        public NET_API_STATUS StatusCode
        {
            // The setter is public, so code that catches this exception can change the status code
            // after it is thrown.
            get { return _statusCode; }
            set { _statusCode = value; }
        }


        /// <summary>
        /// Constructs a <see cref="PasswordPolicyException"/> exception.
        /// </summary>
        /// <param name="statusCode">The status code of the operation.</param>
        public PasswordPolicyException(NET_API_STATUS statusCode) : base()
        {
            // The base constructor is called without a message, so Message is the framework's
            // default text and only StatusCode tells what went wrong.
            StatusCode = statusCode;
        }


        /// <summary>
        /// Constructs a <see cref="PasswordPolicyException"/> exception.
        /// </summary>
        /// <param name="statusCode">The status code of the operation.</param>
        /// <param name="message">(optional) The message of the exception.</param>
        public PasswordPolicyException(NET_API_STATUS statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }


        /// <summary>
        /// Constructs a <see cref="PasswordPolicyException"/> exception.
        /// </summary>
        /// <param name="statusCode">The status code of the operation.</param>
        /// <param name="message">(optional) The message of the exception.</param>
        /// <param name="innerException">The inner exception.</param>
        public PasswordPolicyException(NET_API_STATUS statusCode, string message, Exception innerException) : base(message, innerException)
        {
            StatusCode = statusCode;
        }


        /// <summary>
        /// Constructs a <see cref="PasswordPolicyException"/> exception.
        /// </summary>
        /// <param name="statusCode">The status code of the operation.</param>
        /// <param name="info">The <see cref="SerializationInfo"/>.</param>
        /// <param name="context">The <see cref="StreamingContext"/>.</param>
        public PasswordPolicyException(NET_API_STATUS statusCode, SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
            // StatusCode is not stored in or read from the SerializationInfo, so it does not
            // survive serialization unless a matching GetObjectData saves it.
            StatusCode = statusCode;
        }
    }
}
