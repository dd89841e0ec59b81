/*
 * Holds one log message with a severity; TimeStamp defaults to local time at creation through
 * DateTime.Now.
 */
using System;

namespace Evvovik.Api.AppServices.V5.Types.RemoteLogging
{    
    public class RemoteLoggingEvent
    {
        public string Message { get; set; }

        public RemoteLoggingSeverity Severity { get; set; }

        public DateTime TimeStamp { get; set; } = DateTime.Now;
    }
}
