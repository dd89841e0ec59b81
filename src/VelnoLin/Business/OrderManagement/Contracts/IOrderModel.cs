#region

using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using System;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Represents an order model.
  /// </summary>
  public interface IOrderModel : IIdentifyable
  {
    /// <summary>
    /// [Export model transfer] Resolves the station name found [MachineName] as it was populated in the database by the sending fenterix service instance.
    /// </summary>
    string RequestingStation { get; set; }

    /// <summary>
    /// The formal creation timestamp of this order and all assigned media models.
    /// </summary>
    DateTime CreationTimeStamp { get; set; }

    /// <summary>
    /// The snapshot object of the patient involved in this order.
    /// </summary>
    PatientSnapshot Patient { get; set; }

    /// <summary>
    /// The encapsulated order media type.
    /// </summary>
    IMediaBaseDescriptorModel OrderMediaType { get; set; }

    /// <summary>
    /// The current state of this order model.
    /// </summary>
    OrderState State { get; set; }

    /// <summary>
    /// The execution mode of this order model.
    /// </summary>
    VelnoLin.Tools.Order.OrderExecutionMode? ExecutionMode { get; set; }

    /// <summary>
    /// The external order id of this order model.
    /// </summary>
    long ExternalOrderId { get; set; }

    /// <summary>
    /// The external accession number of this model.
    /// </summary>
    string ExternalAccessionNumber { get; set; }

    /// <summary>
    /// If assigned, then this order is a child of the order with this guid  
    /// </summary>
    Guid? Parent { get; set; }

    /// <summary>
    /// user who referred the patient to the modality
    /// </summary>
    IUserModel IndicatingDoctor { get; set; }

    /// <summary>
    /// all the affected anatomic regions as <see cref="ClassicRegions"/>
    /// </summary>
    ClassicRegionCollection ClassicRegions { get; }

    /// <summary>
    /// free, expanded reason for radiation that explains the rest
    /// </summary>
    string Reason { get; set; }

    /// <summary>
    /// indicates the ScanMode of this <see cref="IOrderModel"/>
    /// </summary>
    ScanMode ScanMode { get; set; }
  }
}
