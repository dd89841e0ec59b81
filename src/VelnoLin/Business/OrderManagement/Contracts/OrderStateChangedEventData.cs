#region

using System;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Order;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Event data object of the <see cref="OrderStateChangedEvent"/>
  /// </summary>
  public class OrderStateChangedEventData : ISelectiveEventPayload
  {
    /// <summary>
    /// OldState is nullable so that a first state, with no earlier one, can be reported; NewState
    /// is always required.
    /// </summary>
    public OrderStateChangedEventData(Guid orderGuid, Guid patientGuid, OrderState? oldState, OrderState newState,
      SelectiveEventTrigger eventTrigger)
    {
      OrderGuid = orderGuid;
      PatientGuid = patientGuid;
      OldState = oldState;
      NewState = newState;
      // NewState and OldState are get-only and stay fixed, while OrderGuid and PatientGuid keep
      // public setters and can still change.
      _eventTrigger = eventTrigger;
    }

    /// <summary>
    /// Exposed only through the explicit interface member below, so callers must cast to
    /// ISelectiveEventPayload to read it.
    /// </summary>
    private SelectiveEventTrigger _eventTrigger;

    /// <summary>
    /// <inheritdoc cref="ISelectiveEventPayload.EventTrigger"/>
    /// </summary>
    SelectiveEventTrigger ISelectiveEventPayload.EventTrigger => this._eventTrigger;

    /// <summary>
    /// <inheritdoc cref="ISelectiveEventPayload.IsPatientRelated"/>
    /// </summary>
    /// <param name="patientGuid"></param>
    /// <returns></returns>
    public bool? IsPatientRelated(Guid patientGuid) => this.PatientGuid == patientGuid;

    #region Properties

    /// <summary>
    /// Guid of the order that changed its state
    /// </summary>
    public Guid OrderGuid { get; set; }

    /// <summary>
    /// Guid of the patient
    /// </summary>
    public Guid PatientGuid { get; set; }

    /// <summary>
    /// New state of the order
    /// </summary>
    public OrderState NewState { get; }

    /// <summary>
    /// Old state of the order
    /// </summary>
    public OrderState? OldState { get; }

    #endregion
  }
}
