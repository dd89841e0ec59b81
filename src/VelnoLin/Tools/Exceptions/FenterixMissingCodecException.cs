using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when a codec is missing from the implementation.
    /// </summary>
    [Serializable]
    public sealed class FenterixMissingCodecException : FenterixMissingDataException
    {
        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixMissingCodecException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Create a new exception of this type.
        /// </summary>
        public FenterixMissingCodecException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor. It is implicitly private, which matches the sealed class;
        /// the formatter calls it by reflection, and the base restores every field.
        /// </summary>
        FenterixMissingCodecException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Adds nothing beyond the base data. The override only repeats the permission demand on
        /// the serialization entry point.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // This type has no fields of its own, so the base writes everything that needs to be
            // stored.
            base.GetObjectData(info, context);
        }
    }
}
