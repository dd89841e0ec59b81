/*
 * Defines an invalid-data exception that can also record which parameter was wrong and the text of
 * the rejected value. Constructors fill these two fields, and public setters can change them
 * later. GetObjectData writes them under fixed keys after the base state, and the protected
 * constructor reads the same keys back, so the names must stay matched.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Exception for invalid arguments.
    /// </summary>
    public class FenterixInvalidArgumentException : FenterixInvalidDataException
    {
        private string _paramName;
        /// <summary>
        /// Holds the value's ToString() result rather than the object itself, so it can be
        /// serialized as a plain string; it stays null when no value was given.
        /// </summary>
        private string _actualValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenterixInvalidArgumentException"/> class with no message.
        /// </summary>
        public FenterixInvalidArgumentException()
        {
        }

        /// <summary>
        /// Leaves both parameter fields null; only the message is set.
        /// </summary>
        public FenterixInvalidArgumentException(string message)
            : base(message)
        {
        }

        public FenterixInvalidArgumentException(string message, string paramName)
            : base(message)
        {
            _paramName = paramName;
        }

        public FenterixInvalidArgumentException(string message, string paramName, object actualValue)
            : base(message)
        {
            _paramName = paramName;

            // A null value is not converted, so ActualValue stays null instead of throwing.
            if (actualValue != null)
                _actualValue = actualValue.ToString();
        }

        /// <summary>
        /// The message is the format with its arguments filled in.
        /// </summary>
        public FenterixInvalidArgumentException(string format, object[] args)
            : base(string.Format(format, args))
        {
        }

        public FenterixInvalidArgumentException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Takes the parameter name first, unlike the other overloads, which take the message
        /// first.
        /// </summary>
        public FenterixInvalidArgumentException(string paramName, object actualValue, string message, Exception innerException)
        : base(message, innerException)
        {
            _paramName = paramName;
            if (actualValue != null)
                _actualValue = actualValue.ToString();
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixInvalidArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the keys written by GetObjectData; renaming either key on one side only
            // would break round-tripping.
            _paramName = (string)info.GetValue("ParamName", typeof(string));
            _actualValue = (string)info.GetValue("ActualValue", typeof(string));
        }

        public string ParamName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        public string ActualValue
        {
            get { return _actualValue; }
            set { _actualValue = value; }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base state is written first so the message and the inner exception survive alongside
            // the added fields.
            base.GetObjectData(info, context);
            info.AddValue("ParamName", _paramName);
            info.AddValue("ActualValue", _actualValue);
        }
    }
}
