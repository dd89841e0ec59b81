using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Shell.Widgets.Contracts.Exceptions
{
    /// <summary>
    ///     A WidgetModelWithContextNotImplementedException is thrown it it is nor allowed to pass over a SelectionContext for the widget Model.
    /// </summary>
    public class WidgetModelWithContextNotImplementedException : FenterixBaseException
    {
        public WidgetModelWithContextNotImplementedException(string message) : base(message)
        {
        }

        public WidgetModelWithContextNotImplementedException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; without it the exception could not be rebuilt after
        /// serialization. The demand requires the serialization formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected WidgetModelWithContextNotImplementedException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
