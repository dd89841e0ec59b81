/*
 * Aggregator event type whose payload is the notification received by the controller.
 */
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.DSHub.Notifications
{
    public class CadCamNotificationEvent : FenterixEvent<CadCamNotification>
    {
    }
}
