using System;
using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.DomainModel
{
  /// <summary>
  /// Read-only view of an acquisition order as handed to a device context factory.
  /// </summary>
  public interface IOrderSummary
  {
    Guid Guid { get; }

    /// <summary>
    /// <para>Technical name (not localized) of the station that requested the order.</para>
    /// </summary>
    string RequestingStation { get; }

    /// <summary>
    /// <para>Order creation timestamp.</para>
    /// </summary>
    DateTime CreationTimeStamp { get; }

    /// <summary>
    /// <para>Summary data for patient the order is linked to.</para>
    /// </summary>
    IPatientForOrderSummary Patient { get; }

    /// <summary>
    /// <para>Current state of order.</para>
    /// <para>
    /// The state will indicate a deleted order, even though the order object does not exist anymore in the database.
    /// </para>
    /// </summary>
    OrderState State { get; }

    /// <summary>
    /// <para>External order id</para>
    /// </summary>
    long ExternalOrderId { get; }

    /// <summary>
    /// <para>External accession number from RIS.</para>
    /// </summary>
    string ExternalAccessionNumber { get; }

    /// <summary>
    /// <para>Reference to a previous ("parent") order with relation to the current order.</para>
    /// </summary>
    Guid? Parent { get; }

    /// <summary>
    /// <para>Reason the order was placed.</para>
    /// </summary>
    string Reason { get; }

    /// <summary>
    /// <para>Media descriptor to use when creating media from any acquisition related to the order.</para>
    /// </summary>
    IMediaDescriptorSummary OrderMediaType { get; }

    /// <summary>
    /// <para>Execution mode for the order.</para>
    /// </summary>
    OrderExecutionMode ExecutionMode { get; }
  }
}
