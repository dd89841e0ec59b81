/*
 * Lets callers subscribe a callback to RemoteControlWindowMessage notifications, each registration
 * returning an IDisposable.
 */
using System;

namespace Evvovik.Api.Common.V1.RemoteControl
{
    public interface ILegacyRemoteEventSource
    {
        IDisposable RegisterForChange(Action<RemoteControlWindowMessage> callback);
    }
}
