/*
 * Each instance gets a fresh random client id when it is constructed. Inform accepts any
 * notification and discards it.
 */
using System;
using VelnoLin.Services.NotificationService.Contracts;
namespace VelnoLin.Services.NotificationService.Legacy;

public class NotificationSender : INotificationSender
{
    private Guid _clientGuid;

    public NotificationSender()
    {
        _clientGuid = Guid.NewGuid();
    }

    public Guid ClientGuid
    {
        get { return _clientGuid; }
    }

    public void Inform(object notification)
    {
    }
}
