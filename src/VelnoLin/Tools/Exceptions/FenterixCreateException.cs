/*
 * Defines the exception raised when creating something fails. It adds no data of its own and
 * passes a message, an optional inner exception or serialized state straight to the shared base
 * exception type.
 */
using System;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception for failing to create something.
    /// </summary>
    public class FenterixCreateException : VelnoLin.Infrastructure.Core.Exceptions.FenterixBaseException
    {
        public FenterixCreateException(string message)
            : base(message)
        {

        }

        public FenterixCreateException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Deserialization constructor that lets the runtime rebuild the exception; the base
        /// restores all of its state.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixCreateException(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
