/*
 * Defines an invalid-data exception that can record the name of the type that was received and the
 * type that was required, both as strings. Each overload sets some subset of the two, and fields
 * not given stay null. GetObjectData saves both under fixed keys after the base data, and the
 * protected constructor restores them from the same keys. Public setters let callers fill or
 * change either name after construction.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    public class FenterixInvalidTypeException : FenterixInvalidDataException
    {
        private string _invalidType;
        private string _requiredType;

        public FenterixInvalidTypeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Records only the received type; RequiredType stays null.
        /// </summary>
        public FenterixInvalidTypeException(string message, string invalidType)
            : base(message)
        {
            _invalidType = invalidType;
        }

        public FenterixInvalidTypeException(string message, string invalidType, string requiredType)
            : base(message)
        {
            _invalidType = invalidType;
            _requiredType = requiredType;
        }

        /// <summary>
        /// Keeps the cause while recording the received type; RequiredType stays null.
        /// </summary>
        public FenterixInvalidTypeException(string message, string invalidType, Exception innerException)
            : base(message, innerException)
        {
            _invalidType = invalidType;
        }

        public FenterixInvalidTypeException(string message, string invalidType, string requiredType, Exception innerException)
            : base(message, innerException)
        {
            _invalidType = invalidType;
            _requiredType = requiredType;
        }

        /// <summary>
        /// Sets neither type field, so both properties return null unless assigned later.
        /// </summary>
        public FenterixInvalidTypeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixInvalidTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Keys must match those written in GetObjectData for the exception to round-trip.
            _invalidType = (string)info.GetValue("InvalidType", typeof(string));
            _requiredType = (string)info.GetValue("RequiredType", typeof(string));
        }

        public string InvalidType
        {
            get { return _invalidType; }
            set { _invalidType = value; }
        }

        public string RequiredType
        {
            get { return _requiredType; }
            set { _requiredType = value; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base data is saved first so the message and the inner exception are kept along with
            // both type names.
            base.GetObjectData(info, context);
            info.AddValue("InvalidType", _invalidType);
            info.AddValue("RequiredType", _requiredType);
        }
    }
}
