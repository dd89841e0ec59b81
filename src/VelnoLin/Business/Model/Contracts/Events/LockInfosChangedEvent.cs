using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// The LockInfosChangedEvent is fired when any lock information is changed.  For example: LockerStateChanged, LockChanged.
    /// </summary>
    public class LockInfosChangedEvent : FenterixEvent<LockInfosChangedEventArgs>
    {
    }

    /// <summary>
    /// Provides information for the <see cref="LockInfosChangedEvent"/>.
    /// </summary>
    public class LockInfosChangedEventArgs
    {
    }
}
