/*
 * Exception derived from FenterixBaseException. Each of its constructors only passes on a message,
 * an inner exception or serialization data.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Shell.Widgets.Contracts.Exception
{
    public class WidgetViewFactoryNotFoundException : FenterixBaseException
    {
        public WidgetViewFactoryNotFoundException(string message) : base(message)
        {
        }

        public WidgetViewFactoryNotFoundException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Demands serialization-formatter permission before the exception is rebuilt from
        /// serialized data.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected WidgetViewFactoryNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
