using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents an error that occured within the decode process of a backup data.
    /// </summary>
    [Serializable]
    public class FenterixDecodeException : FenterixBaseException
    {
        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixDecodeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixDecodeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor. It is private, so derived types cannot chain to it; the
        /// formatter still reaches it by reflection. This type adds no fields, so the base restores
        /// all of its state.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private FenterixDecodeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
