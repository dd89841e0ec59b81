using System;

namespace Evvovik.Api.Common.V2.RemoteControl
{
    public interface ILegacyRemoteEventSource
    {
        /// <summary>
        /// The returned handle ends the registration when disposed.
        /// </summary>
        IDisposable RegisterForChange(Action<RemoteControlWindowMessage> callback);
    }
}
