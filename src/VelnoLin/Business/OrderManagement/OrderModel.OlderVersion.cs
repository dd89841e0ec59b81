/*
 * Wraps an OrderDto as an order model. Most properties read and write straight through to the DTO,
 * while patient data, media type and region collection are held as separate objects built when a
 * DTO is assigned. Assigning Order clears the cached user models, rejects null and rebuilds
 * Patient, ClassicRegions and OrderMediaType from the DTO fields. Reading Order copies Patient and
 * OrderMediaType back into the DTO before returning it. Order must be set before any other member
 * is used.
 */
using System;
using System.IO;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.OrderManagement
{
    public sealed class OrderModel : IOrderModel, IIdentifyable, IAccessRadiologyTech, IAccessOrderModelKey
    {
        /// <summary>
        /// Longer reasons are cut so the stored text is exactly this long. For example, 2500
        /// characters become the first 1997 plus the three-character ellipsis. A reason of exactly
        /// 2000 characters is kept unchanged.
        /// </summary>
        private const int MAX_REASON_LENGTH = 2000;
        private const string ELLIPSIS = "...";

        private readonly IMediaBaseDescriptorFactoryInternal _mediaBaseDescriptorFactoryInternal;
        private readonly IUserManager _userManager;
        private IUserModel _indicatingDoctor;
        private IUserModel _radiologyTech;
        private OrderDto _order;

        public OrderModel(IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, IUserManager userManager)
        {
            _mediaBaseDescriptorFactoryInternal = mediaBaseDescriptorFactoryInternal;
            _userManager = userManager;
        }

        public OrderDto Order
        {
            get => UpdateOrderOnGet();
            set => UpdateOnSettingOrder(value);
        }

        public Guid Guid
        {
            // This and the other pass-through properties go through the Order getter. Each access
            // therefore first copies the current Patient and OrderMediaType values back into the
            // DTO.
            get => Order.Guid;
            set => Order.Guid = value;
        }

        public string RequestingStation
        {
            get => Order.RequestingStation;
            set => Order.RequestingStation = value;
        }

        public DateTime CreationTimeStamp
        {
            get => Order.CreationTimeStamp;
            set => Order.CreationTimeStamp = value;
        }

        public PatientSnapshot Patient { get; set; }

        public IMediaBaseDescriptorModel OrderMediaType { get; set; }

        public OrderState State
        {
            get => Order.State;
            set => Order.State = value;
        }

        public OrderExecutionMode? ExecutionMode
        {
            get => Order.ExecutionMode;
            set => Order.ExecutionMode = value;
        }

        public long ExternalOrderId
        {
            get => Order.ExternalOrderId;
            set => Order.ExternalOrderId = value;
        }

        public string ExternalAccessionNumber
        {
            get => Order.ExternalAccessionNumber;
            set => Order.ExternalAccessionNumber = value;
        }

        public Guid? Parent
        {
            get => Order.Parent;
            set => Order.Parent = value;
        }

        public IUserModel IndicatingDoctor
        {
            get
            {
                // The user model is loaded from the user manager by Guid the first time it is
                // read, then cached. It stays null when the DTO has no doctor. Setting the
                // property updates both the cache and the DTO.
                if (_indicatingDoctor == null && Order.IndicatingDoctor != null)
                    _indicatingDoctor = _userManager.GetUserModel(Order.IndicatingDoctor.Guid);

                return _indicatingDoctor;
            }
            set
            {
                _indicatingDoctor = value;
                Order.IndicatingDoctor = value?.UserDto;
            }
        }

        public ClassicRegionCollection ClassicRegions { get; private set; }

        public string Reason
        {
            // Returns an empty string rather than null when the DTO has no reason.
            get => Order.Reason ?? string.Empty;
            set
            {
                string reason = value ?? string.Empty;
                Order.Reason = reason.Length > MAX_REASON_LENGTH ? reason.Substring(0, MAX_REASON_LENGTH - 3) + ELLIPSIS : reason;
            }
        }

        public ScanMode ScanMode
        {
            get => Order.ScanMode;
            set => Order.ScanMode = value;
        }

        public IUserModel RadiologyTech
        {
            get
            {
                // The technician is loaded lazily and cached in the same way as the indicating
                // doctor.
                if (_radiologyTech == null && Order.RadiologyTech != null)
                    _radiologyTech = _userManager.GetUserModel(Order.RadiologyTech.Guid);

                return _radiologyTech;
            }
            set
            {
                _radiologyTech = value;
                Order.RadiologyTech = value?.UserDto;
            }
        }

        public int Key => Order.Key;

        private OrderDto UpdateOrderOnGet()
        {
            // The cast throws InvalidCastException if OrderMediaType does not implement
            // IMediaBaseDescriptorModelInternal. A null Patient throws NullReferenceException on
            // the following lines.
            _order.OrderMediaType = ((IMediaBaseDescriptorModelInternal)OrderMediaType).MediaBaseDescriptor;
            _order.PatientId = Patient.Key;
            _order.PatientGuid = Patient.Guid;
            _order.PatientFirstName = Patient.FirstName;
            _order.PatientLastName = Patient.LastName;
            _order.PatientBirthDate = Patient.BirthDate;
            _order.PatientSex = Patient.Sex;
            _order.IsPatientPregnant = Patient.IsPatientPregnant;
            _order.WeekOfPregnancy = Patient.WeekOfPregnancy;

            return _order;
        }

        private void UpdateOnSettingOrder(OrderDto value)
        {
            _order = value;
            // The caches are cleared so the doctor and technician are reloaded from the new DTO's
            // user Guids on their next read.
            _indicatingDoctor = null;
            _radiologyTech = null;

            if (_order == null)
                throw new InvalidDataException($"Tried to set null to {nameof(OrderModel)}.");

            // The patient is rebuilt from the flat DTO fields. Pregnancy data goes through the
            // initializer because the constructor does not take it.
            Patient = new PatientSnapshot(_order.PatientId, _order.PatientGuid, _order.PatientFirstName, _order.PatientLastName, _order.PatientBirthDate, _order.PatientSex)
            {
                IsPatientPregnant = _order.IsPatientPregnant,
                WeekOfPregnancy = _order.WeekOfPregnancy
            };

            // The region collection is deserialized from the DTO's stored regions and exposed
            // separately from the DTO.
            ClassicRegions = ClassicRegionCollection.SafeDeserialize(_order.AnatomicRegions);
            OrderMediaType = _mediaBaseDescriptorFactoryInternal.CreateMediaBaseDescriptorModel(_order.OrderMediaType);
        }
    }
}
