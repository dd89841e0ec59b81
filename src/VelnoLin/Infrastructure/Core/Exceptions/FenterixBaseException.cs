using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Do not use this explicitly anymore. It makes it impossible to actually know what exception you are dealing with. Exception identification is vital! 
    /// </summary>
    [Serializable]
    public class FenterixBaseException : Exception
    {
        private string _loggingId;
        private string _machineName;

        public FenterixBaseException()
        {
        }

        public FenterixBaseException(string message) :
            base(message)
        {
        }

        public FenterixBaseException(string message, Exception innerException) :
            base(message, innerException)
        {
        }

        protected FenterixBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _loggingId = (string)info.GetValue("LoggingId", typeof(string));
            _machineName = (string)info.GetValue("MachineName", typeof(string));
        }

        public string LoggingId => _loggingId = string.IsNullOrWhiteSpace(_loggingId) ? string.Format("{0}/{1}", MachineName, DateTime.Now.Subtract(new DateTime(2012, 1, 1)).Ticks) : _loggingId;

        public string MachineName
        {
            get
            {
                if (string.IsNullOrEmpty(_machineName))
                    _machineName = Environment.MachineName;

                return _machineName;
            }
        }

        public override string Message => "[LogID: " + LoggingId + "] " + base.Message;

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
            info.AddValue("LoggingId", _loggingId);
            info.AddValue("MachineName", _machineName);
        }
    }
}
