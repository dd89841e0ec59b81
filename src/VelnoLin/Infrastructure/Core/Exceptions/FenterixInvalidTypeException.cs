using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// An exception which is thrown if the backend api provides a type which cannot be handled by the fenterix server.
    /// </summary>
    [Serializable]
    public class FenterixInvalidTypeException : FenterixBaseException
    {
        /// <summary>
        /// What the os server expects.
        /// </summary>
        public Type ExpectedType { get; private set; }

        /// <summary>
        /// What the backend went
        /// </summary>
        public Type ActualType { get; private set; }

        /// <summary>
        /// The (failed) value in string format
        /// </summary>
        public string FaultedValue { get; private set; }

        /// <summary>
        /// Hint string to get information, e.g. mapping information
        /// </summary>
        public string Hint { get; private set; }

        /// <summary>
        /// The message-only constructors are private, so outside code must use the four-value
        /// constructor or deserialization.
        /// </summary>
        private FenterixInvalidTypeException()
        { }

        private FenterixInvalidTypeException(string message) : base(message)
        { }

        private FenterixInvalidTypeException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="expectedType"></param>
        /// <param name="actualType"></param>
        /// <param name="faultedValue"></param>
        /// <param name="message"></param>
        public FenterixInvalidTypeException(Type expectedType, Type actualType, object faultedValue, string message)
        {
            ExpectedType = expectedType;
            ActualType = actualType;
            // The value is turned into a string right away so it can be serialized with the
            // exception; a null value is stored as the text "null".
            FaultedValue = (faultedValue?.ToString()) ?? "null";
            // The message argument is stored as Hint and is not passed to the base constructor;
            // the text callers see comes from the Message override.
            Hint = message;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected FenterixInvalidTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // These keys must match the ones written in GetObjectData, or deserialization fails to
            // find the values.
            ExpectedType = (Type)info.GetValue("ExpectedType", typeof(Type));
            ActualType = (Type)info.GetValue("ActualType", typeof(Type));
            FaultedValue = info.GetString("FaultedValue");
            Hint = info.GetString("Hint");
        }

        /// <summary>
        /// When overridden in a derived class, sets the SerializationInfo with information about the exception.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized  object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information  about the source or destination.</param>
        [System.Security.SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call stores the fields inherited from the base exception; these four values
            // are added after it under their own keys.
            base.GetObjectData(info, context);
            info.AddValue("ExpectedType", ExpectedType, typeof(Type));
            info.AddValue("ActualType", ActualType, typeof(Type));
            info.AddValue("FaultedValue", FaultedValue, typeof(string));
            info.AddValue("Hint", Hint, typeof(string));
        }
        
        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            get
            {
                // The message is built on every read from the stored values, so it stays the same
                // after deserialization. Null types read as "unknown" and a blank hint as "None.",
                // e.g. "[id] Expected type: 'System.Int32'. But actual type is: 'System.String'.
                // Faulted value: 'abc'. Hint: None.".
                return string.Format("[{0}] Expected type: '{1}'. But actual type is: '{2}'. Faulted value: '{3}'. Hint: {4}",
                    LoggingId,
                    ExpectedType != null ? ExpectedType.FullName : "unknown",
                    ActualType != null ? ActualType.FullName : "unknown",
                    FaultedValue != null ? FaultedValue : "null",
                    string.IsNullOrWhiteSpace(Hint) ? "None." : Hint);
            }
        }
    }
}
