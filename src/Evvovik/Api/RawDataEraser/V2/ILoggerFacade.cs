using System;

namespace Evvovik.Api.RawDataEraser.V2 {

    /// <summary>
    /// Log sink the host hands to erasers through the context, so plug-ins need no logging
    /// library of their own.
    /// </summary>
    public interface ILoggerFacade {
        void Debug(object message);

        void Info(object message);

        void Warn(object message);

        void Warn(object message, Exception exception);

        void Error(object message);

        void Error(object message, Exception exception);
    }
}
