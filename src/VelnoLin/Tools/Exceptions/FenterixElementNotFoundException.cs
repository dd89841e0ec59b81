/*
 * Reports a failed lookup and can carry the key that was not found. The key survives serialization
 * because GetObjectData writes it under the "Key" entry and the protected constructor reads that
 * entry back.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when an element is not found.
    /// </summary>
    public class FenterixElementNotFoundException : FenterixMissingDataException
    {
        /// <summary>
        /// Stays null unless the three-argument constructor or the Key setter supplies it.
        /// </summary>
        private object _key;

        public FenterixElementNotFoundException(string message) : base(message)
        {
            
        }

        public FenterixElementNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
            
        }

        public FenterixElementNotFoundException(string message, Exception innerException, object key) : base(message, innerException)
        {
            _key = key;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixElementNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The entry name must match the one GetObjectData writes, or GetValue throws during
            // deserialization.
            _key = info.GetValue("Key", typeof(object));
        }

        public object Key
        {
            get
            {
                return _key;
            }

            set
            {
                _key = value;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first, so the message and inner exception are kept
            // alongside the key.
            base.GetObjectData(info, context);
            info.AddValue("Key", _key);
        }
    }
}
