/*
 * Immutable pair of a notification string and the time it was added to a session. Both values are
 * set once in the constructor and only read afterwards.
 */
using System;
using VelnoLin.Services.NotificationService.Contracts;

namespace VelnoLin.Services.NotificationService.Legacy;

internal class NotificationItem
{
    private readonly DateTime _timeStamp;
    private readonly string _notification;

    internal NotificationItem(string notification, DateTime timeStamp)
    {
        _notification = notification;
        _timeStamp = timeStamp;
    }

    public DateTime TimeStamp
    {
        get { return _timeStamp; }
    }

    public string Notification
    {
        get { return _notification; }
    }
}
