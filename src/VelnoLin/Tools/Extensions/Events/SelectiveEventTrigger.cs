/*
 * Value of ISelectiveEventPayload.EventTrigger, naming what triggered a selective event.
 */
namespace VelnoLin.Tools.Extensions.Events
{
    public enum SelectiveEventTrigger
    {
        Manual,
        UniversalNotificationSubscription,
        PatientRelatedNotificationSubscription,
    }
}
