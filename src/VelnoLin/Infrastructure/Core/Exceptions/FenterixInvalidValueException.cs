using System;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;

// ReSharper disable MemberCanBePrivate.Global - no, theyre serializable, no reason to make theoretically. 
// ReSharper disable UnusedMember.Global
// ReSharper disable VirtualMemberNeverOverridden.Global

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Represents an exception thrown when we encounter a value that does not follow our expectations. 
    /// </summary>
    [Serializable]
    public class FenterixInvalidValueException : FenterixBaseException
    {
        private readonly string _valueName;
        private readonly string _faultedValue;
        private readonly string _hint;

        private FenterixInvalidValueException()
        {

        }

        private FenterixInvalidValueException(string message) :
            base(message)
        {
        }

        private FenterixInvalidValueException(string message, string name) :
            base(message)
        {

        }

        private FenterixInvalidValueException(string message, Exception innerException) :
            base(message, innerException)
        {
        }

#if !NETFRAMEWORK
        [Obsolete(DiagnosticId = "SYSLIB0051")]
#endif
        protected FenterixInvalidValueException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
            _valueName = info.GetString("ValueName");
            _faultedValue = info.GetString("FaultedValue");
            _hint = info.GetString("Hint");
        }

        public FenterixInvalidValueException(Expression<Func<object>> nameExpression, object faultedValue)
        {
            _valueName = ExpressionHelper.GetName(nameExpression);
            _faultedValue = faultedValue?.ToString() ?? "null";
        }

        public FenterixInvalidValueException(Expression<Func<object>> nameExpression, object faultedValue, string message) :
            base(message)
        {
            _valueName = ExpressionHelper.GetName(nameExpression);
            _faultedValue = faultedValue?.ToString() ?? "null";
            _hint = message;
        }

        public FenterixInvalidValueException(Expression<Func<object>> nameExpression, object faultedValue, string message, Exception innerException) :
            base(message, innerException)
        {
            _valueName = ExpressionHelper.GetName(nameExpression);
            _faultedValue = faultedValue?.ToString() ?? "null";
            _hint = message;
        }

        public FenterixInvalidValueException(string name, object faultedValue)
        {
            _valueName = name;
            _faultedValue = faultedValue?.ToString() ?? "null";
        }

        public FenterixInvalidValueException(string name, object faultedValue, string message) :
            base(message)
        {
            _valueName = name;
            _faultedValue = faultedValue?.ToString() ?? "null";
            _hint = message;
        }

        public string ValueName => _valueName;

        public string FaultedValue => _faultedValue;

        public string Hint => _hint;

#if NET60_OR_GREATER
        [System.Runtime.Versioning.UnsupportedOSPlatform("Browser")]
#endif
#if !NETFRAMEWORK
            [Obsolete(DiagnosticId = "SYSLIB0051")]
#endif
        [System.Security.SecurityCritical] // for serialization
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ValueName", ValueName, typeof(string));
            info.AddValue("FaultedValue", FaultedValue, typeof(string));
            info.AddValue("Hint", Hint, typeof(string));
        }

        public override string Message => string.Format("[{0}] Value name: '{1}'. Faulted value: '{2}'. Hint: {3}", LoggingId, !string.IsNullOrWhiteSpace(ValueName) ? ValueName : "unknown", FaultedValue ?? "null", !string.IsNullOrWhiteSpace(Hint) ? Hint : "None.");
    }
}
