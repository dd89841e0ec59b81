/*
 * Satisfies INotificationReceiver without delivering anything. It reports no registered types and
 * never raises either event here. Each RegisterFor call returns a new RegistrationItem and ignores
 * the callback.
 */
using System;
using System.Collections.ObjectModel;
using VelnoLin.Services.NotificationService.Contracts;
namespace VelnoLin.Services.NotificationService.Legacy;

public class NotificationReceiver : INotificationReceiver
{
    public ReadOnlyCollection<Type> RegisteredMessageTypes
    {
        get
        {
            // A new empty collection is built on every read.
            return new ReadOnlyCollection<Type>(new Type[0]);
        }
    }

    public event Action CommunicationEstablished;
    public event Action CommunicationLost;
    public IDisposable RegisterFor<T>(Action<T> callback)
    {
        return new RegistrationItem();
    }
}
