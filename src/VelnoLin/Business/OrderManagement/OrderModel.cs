/*
 * Wraps an order DTO so callers read and write order fields through one model, while patient data,
 * media type and anatomic regions are held as separate objects rebuilt whenever a new DTO is
 * assigned. Assigning Order copies DTO fields into a PatientSnapshot, a media descriptor model and
 * a ClassicRegionCollection, and reading Order writes the patient and media type back into the DTO
 * before returning it. The pass-through properties and Key go through the Order getter, so each of
 * their reads and writes repeats that write-back. Order must be assigned before any of these
 * members is used.
 */
namespace VelnoLin.Business.OrderManagement;

using System;
using System.IO;
using Contracts;
using Data.Dto;
using Model.Contracts.MediaBaseDescriptor;
using Model.MediaBaseDescriptor;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Order;
using OrderExecutionMode = VelnoLin.Tools.Order.OrderExecutionMode;
using VelnoLin.Tools.Types;
using UserManagement.Contracts;

/// <inheritdoc cref="IOrderModel" />
public sealed class OrderModel : IOrderModel, IIdentifyable, IAccessRadiologyTech, IAccessOrderModelKey, IMixinHost
{
    readonly IMediaBaseDescriptorFactoryInternal _mediaBaseDescriptorFactoryInternal;
    readonly IUserManager _userManager;
    /// <summary>
    /// Caches for user models resolved from the DTO's user entries; cleared on each DTO assignment.
    /// </summary>
    IUserModel? _indicatingDoctor;
    IUserModel? _radiologyTech;
    /// <summary>
    /// Backing DTO, null until Order is first assigned.
    /// </summary>
    OrderDto? _order;

    public OrderModel(IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, IUserManager userManager)
    {
        _mediaBaseDescriptorFactoryInternal = mediaBaseDescriptorFactoryInternal;
        _userManager = userManager;
    }

    /// <inheritdoc />
    public OrderDto Order
    {
        // Returns the DTO after syncing the current Patient and OrderMediaType into it.
        get => UpdateOrderOnGet();

        set
        {
            UpdateOnSettingOrder(value);
        }
    }

    /// <inheritdoc />
    public Guid Guid
    {
        get => Order.Guid;
        set => Order.Guid = value;
    }

    /// <inheritdoc />
    public string RequestingStation
    {
        get => Order.RequestingStation;
        set => Order.RequestingStation = value;
    }

    /// <inheritdoc />
    public DateTime CreationTimeStamp
    {
        get => Order.CreationTimeStamp;
        set => Order.CreationTimeStamp = value;
    }

    /// <inheritdoc />
    public PatientSnapshot Patient { get; set; }

    /// <inheritdoc />
    public IMediaBaseDescriptorModel OrderMediaType { get; set; } = null!;

    /// <inheritdoc />
    public OrderState State
    {
        get => Order.State;
        set => Order.State = value;
    }

    /// <inheritdoc />
    public OrderExecutionMode? ExecutionMode
    {
        get => Order.ExecutionMode;
        set => Order.ExecutionMode = value;
    }

    /// <inheritdoc />
    public long ExternalOrderId
    {
        get => Order.ExternalOrderId;
        set => Order.ExternalOrderId = value;
    }

    /// <inheritdoc />
    public string ExternalAccessionNumber
    {
        get => Order.ExternalAccessionNumber;
        set => Order.ExternalAccessionNumber = value;
    }

    /// <inheritdoc />
    public Guid? Parent
    {
        get => Order.Parent;
        set => Order.Parent = value;
    }

    /// <inheritdoc />
    public IUserModel? IndicatingDoctor
    {
        get
        {
            // The lookup runs only when the DTO names a doctor and nothing is cached, so a null
            // result from the user manager is looked up again on the next read.
            if (Order.IndicatingDoctor != null && _indicatingDoctor is null)
            {
                _indicatingDoctor = _userManager.GetUserModel(Order.IndicatingDoctor.Guid);
            }

            return _indicatingDoctor;
        }

        set
        {
            // Cache and DTO are updated together; null clears both.
            _indicatingDoctor = value;
            Order.IndicatingDoctor = value?.UserDto;
        }
    }

    public ClassicRegionCollection ClassicRegions { get; private set; } = new();

    /// <inheritdoc />
    public string Reason
    {
        get => Order.Reason ?? string.Empty;
        set
        {
            var restictedvalue = value ?? string.Empty;
            // Null is stored as empty, and longer text is cut to 2000 characters including the
            // marker: a 2500-character reason becomes its first 1997 characters plus "...", while
            // exactly 2000 characters stays unchanged.
            Order.Reason = restictedvalue.Length > 2000 ? restictedvalue.Substring(0, 2000 - 3) + "..." : restictedvalue;
        }
    }

    /// <inheritdoc />
    public ScanMode ScanMode
    {
        get => Order.ScanMode;
        set => Order.ScanMode = value;
    }

    /// <inheritdoc />
    public IUserModel? RadiologyTech
    {
        get
        {
            // Same lazy lookup as IndicatingDoctor, keyed by the DTO's radiology tech Guid.
            if (Order.RadiologyTech != null && _radiologyTech is null)
            {
                _radiologyTech = _userManager.GetUserModel(Order.RadiologyTech.Guid);
            }

            return _radiologyTech;
        }

        set
        {
            _radiologyTech = value;
            Order.RadiologyTech = value?.UserDto;
        }
    }

    /// <inheritdoc />
    public int Key => this.Order.Key;

    /// <inheritdoc/>
    public MixinContainer MixinContainer { get; } = new();

    OrderDto UpdateOrderOnGet()
    {
        // The cast needs OrderMediaType to implement the internal descriptor interface, which the
        // factory-created value assigned in UpdateOnSettingOrder does; any other implementation
        // throws InvalidCastException here.
        _order.OrderMediaType = ((IMediaBaseDescriptorModelInternal)OrderMediaType).MediaBaseDescriptor;

        // Copying patient fields back means replacing Patient changes what the DTO returns on the
        // next read.
        _order.PatientId = Patient.Key;
        _order.PatientGuid = Patient.Guid;
        _order.PatientFirstName = Patient.FirstName;
        _order.PatientLastName = Patient.LastName;
        _order.PatientBirthDate = Patient.BirthDate;
        _order.PatientSex = Patient.Sex;
        _order.IsPatientPregnant = Patient.IsPatientPregnant;
        _order.WeekOfPregnancy = Patient.WeekOfPregnancy;

        return _order!;
    }

    void UpdateOnSettingOrder(OrderDto value)
    {
        _order = value;
        // Clearing the caches makes both user getters resolve again from the new DTO.
        _indicatingDoctor = null;
        _radiologyTech = null;
        if (_order is null)
        {
            throw new InvalidDataException("Tried to set null to OrderModel.");
        }

        // The media type and regions are rebuilt from the new DTO, replacing any previously
        // assigned values.
        this.OrderMediaType = _mediaBaseDescriptorFactoryInternal.CreateMediaBaseDescriptorModel(_order.OrderMediaType);
        this.ClassicRegions = ClassicRegionCollection.SafeDeserialize(_order.AnatomicRegions);

        // Pregnancy fields are not constructor parameters, so they are set through the
        // initializer.
        this.Patient = new PatientSnapshot(_order.PatientId, _order.PatientGuid, _order.PatientFirstName, _order.PatientLastName, _order.PatientBirthDate, _order.PatientSex)
        {
            IsPatientPregnant = _order.IsPatientPregnant,
            WeekOfPregnancy = _order.WeekOfPregnancy
        };
    }
}
