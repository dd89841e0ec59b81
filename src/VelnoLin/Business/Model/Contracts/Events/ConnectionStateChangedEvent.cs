using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Is sent when the connection state has changed.
    /// </summary>
    public class ConnectionStateChangedEvent : FenterixEvent<ConnectionStateChangedEventArgument>
    {
    }
}
