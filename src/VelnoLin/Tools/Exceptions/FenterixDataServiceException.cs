/*
 * Defines the exception raised when a data service fails. It carries no extra fields: each
 * constructor passes its message, its inner exception or its serialized state to the shared base
 * exception type.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception for a failing data service.
    /// </summary>
    public class FenterixDataServiceException : VelnoLin.Infrastructure.Core.Exceptions.FenterixBaseException
    {
        public FenterixDataServiceException(string message)
            : base(message)
        {
        }

        public FenterixDataServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; it only defers to the base, because this type adds no
        /// fields to restore.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixDataServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
