/*
 * Pairs an order action with the Guids of the affected order and patient, so that one object
 * describes one order event.
 */
using System;

namespace VelnoLin.Data.OrderManagement.Contracts
{
    /// <summary>
    ///     Event interno para notificar
    /// </summary>
    public class OrderNotification
    {
        /// <summary>
        /// This is the only constructor, so each instance starts with all three values set.
        /// </summary>
        public OrderNotification(OrderNotificationAction orderNotificationAction, Guid orderGuid, Guid patientGuid)
        {
            this.OrderNotificationAction = orderNotificationAction;
            OrderGuid = orderGuid;
            PatientGuid = patientGuid; 
        }

        public OrderNotificationAction OrderNotificationAction { get; set; }

        public Guid OrderGuid { get; set; }

        public Guid PatientGuid { get; set; }
    }
}
