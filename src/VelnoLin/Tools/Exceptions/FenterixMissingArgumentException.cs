/*
 * Defines a missing-data exception that can name the parameter that was not supplied. The name is
 * set only by one constructor or by deserialization, and the Message override appends it to the
 * message text. GetObjectData and the protected constructor save and restore it under one shared
 * key.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception for missing/caller required arguments.
    /// </summary>
    public class FenterixMissingArgumentException : FenterixMissingDataException
    {
        private string _paramName;

        /// <summary>
        /// Passes the fixed text "!dummy!" as the message, and ParamName stays null.
        /// </summary>
        public FenterixMissingArgumentException()
            : base("!dummy!")
        {
        }

        public FenterixMissingArgumentException(string message)
            : base(message)
        {
        }

        public FenterixMissingArgumentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public FenterixMissingArgumentException(string message, string paramName)
            : base(message)
        {
            _paramName = paramName;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixMissingArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _paramName = (string)info.GetValue("ParamName", typeof(string));
        }

        /// <summary>
        /// Read-only: it can only be set at construction or by deserialization.
        /// </summary>
        public string ParamName
        {
            get { return _paramName; }
        }

        public override string Message
        {
            get
            {
                // The "!dummy!" fallback is used only when a parameter name is present, because
                // the other branch returns base.Message unchanged.
                var message = string.IsNullOrEmpty(base.Message) ? "!dummy!" : base.Message;

                // For example, message "Value required" with paramName "id" yields "Value required
                // (ParamName: id)".
                if (!string.IsNullOrEmpty(ParamName))
                    return $"{message} (ParamName: {ParamName})";

                return base.Message;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Saves the base state first, then the name under the key that the deserialization
            // constructor reads.
            base.GetObjectData(info, context);
            info.AddValue("ParamName", _paramName);
        }
    }
}
