/*
 * Defines connection states as power-of-two flags; for example, Connected | Error is 12.
 */
using System;

namespace VelnoLin.Business.Model.Contracts.Events
{
    [Flags]
    public enum ConnectionState
    {
        None = 0,
        Disconnected = 1,
        Connecting = 2,
        Connected = 4,
        Error = 8,
        Closed = 16,
        Reconnecting = 32
    }
}
