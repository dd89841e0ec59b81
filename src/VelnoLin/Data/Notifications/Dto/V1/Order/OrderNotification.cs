using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Order
{
    /// <summary>
    /// What happened to an order.
    /// </summary>
    public enum OrderNotificationAction
    {
        Create,
        Update,
        Delete
    }

    /// <summary>
    /// States of an order, as flags.
    /// </summary>
    [Flags]
    public enum OrderState
    {
        Scheduled = 0x01,
        Approved = 0x02,
        InProgress = 0x04,
        Paused = 0x08,
        Completed = 0x10,
        Cancelled = 0x20,
        Deactivated = 0x40,
        Modified = 0x80
    }

    public class OrderNotification
    {
        public OrderNotification(OrderNotificationAction orderNotificationAction, Guid orderGuid, Guid patientGuid)
        {
            OrderNotificationAction = orderNotificationAction;
            OrderGuid = orderGuid;
            PatientGuid = patientGuid;
        }

        public OrderNotificationAction OrderNotificationAction { get; }

        public Guid OrderGuid { get; }

        public Guid PatientGuid { get; }
    }

    public class OrderStateChangedNotification
    {
        public OrderStateChangedNotification(Guid orderGuid, Guid patientGuid, OrderState? oldOrderState, OrderState newOrderState)
        {
            OrderGuid = orderGuid;
            PatientGuid = patientGuid;
            OldOrderState = oldOrderState;
            NewOrderState = newOrderState;
        }

        public Guid OrderGuid { get; }

        public Guid PatientGuid { get; }

        public OrderState? OldOrderState { get; }

        public OrderState NewOrderState { get; }
    }
}
