#region

using System;
using VelnoLin.Tools.Extensions.Events;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Event data object of the <see cref="OrderEvent"/>
  /// </summary>
  public class OrderEventData : ISelectiveEventPayload
  {
    /// <summary>
    /// All four values are stored as given, with no check for empty guids.
    /// </summary>
    public OrderEventData(OrderEventAction orderEventAction, Guid orderGuid, Guid patientGuid,
      SelectiveEventTrigger eventTrigger)
    {
      OrderNotificationAction = orderEventAction;
      OrderGuid = orderGuid;
      PatientGuid = patientGuid;
      // The trigger is kept private and read only through the explicit
      // ISelectiveEventPayload.EventTrigger, so it cannot be changed after construction.
      _eventTrigger = eventTrigger;
    }

    /// <summary>
    /// Type of notification event
    /// </summary>
    public OrderEventAction OrderNotificationAction { get; set; }

    /// <summary>
    /// Guid of affected order
    /// </summary>
    public Guid OrderGuid { get; set; }

    /// <summary>
    /// Guid of patient
    /// </summary>
    public Guid PatientGuid { get; set; }

    /// <summary>
    /// Set only in the constructor, though the field is not readonly.
    /// </summary>
    private SelectiveEventTrigger _eventTrigger;

    /// <summary>
    /// determines if the order is related to the patient it belongs to
    /// </summary>
    /// <param name="patientGuid"></param>
    /// <returns>true if it is related, false if not, null if the answer is unknown</returns>
    public bool? IsPatientRelated(Guid patientGuid) => this.PatientGuid == patientGuid;

    /// <summary>
    /// <inheritdoc cref="ISelectiveEventPayload.EventTrigger"/>
    /// </summary>
    SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => this._eventTrigger;
  }
}
