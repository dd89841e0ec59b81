/*
 * Exposes orders under v3/order: list open orders, fetch one, create, partially update and change
 * state. Each action loads or builds an order model through the order manager and saves it where
 * it changes. It returns the model converted by OrderConverter with the current Request. Patients,
 * media descriptors and users are looked up through their managers by ID or logical name before
 * being attached to the model.
 */
using System;
using System.Linq;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V3.Order;
using Evvovik.Api.AppServices.V3.Types.Order;

namespace Evvovik.Api.AppServices.V3.Order
{
    [RoutePrefix("v3/order")]
    public class V3OrderServiceFacade : ApiController
    {
        private readonly IOrderManager _orderManager;
        private readonly IPatientManager _patientManager;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly OrderConverter _orderConverter;
        private readonly ILogger _logger;
        private readonly IUserManager _userManager;

        public V3OrderServiceFacade(ILoggerService loggerService, IOrderManager orderManager, IPatientManager patientManager,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager, IUserManager userManager, OrderConverter orderConverter)
        {
            _orderManager = orderManager;
            _patientManager = patientManager;
            _userManager = userManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _orderConverter = orderConverter;
            _logger = loggerService.GetLogger(GetType());
        }

        [HttpGet, Route, ActionName("GetAllOrders")]
        public OrderInfo[] GetAll()
        {
            // Each order is converted separately, so each one triggers its own patient lookup in
            // the converter.
            return _orderManager.GetOpenOrders(false).Select(it => _orderConverter.ToAppServiceDto(it, Request)).ToArray();
        }

        [HttpGet, Route("{orderId}"), ActionName("GetOrder")]
        public OrderInfo Get(Guid orderId)
        {
            var orderModel = _orderManager.GetOrderModel(orderId);
            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost, Route, ActionName("CreateOrder")]
        public OrderInfo Create(OrderCreateInfo orderCreateInfo)
        {
            var patient = _patientManager.TryGetPatient(orderCreateInfo.PatientId, false);

            // New orders always start in Manual execution mode. The descriptor is resolved by
            // logical name before the order is saved.
            var orderModel = _orderManager.CreateOrderModel(patient, _mediaBaseDescriptorManager.GetByLogicalName(orderCreateInfo.DescriptorLogicalName), VelnoLin.Tools.Order.OrderExecutionMode.Manual);
            // The converter reads the in-memory model, so the response describes the order as just
            // saved.
            _orderManager.SaveOrder(orderModel);
            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost, Route("{orderId}"), ActionName("UpdateOrder")]
        public OrderInfo Update(Guid orderId, OrderUpdateInfo orderUpdateInfo)
        {
            var orderModel = _orderManager.GetOrderModel(orderId);

            // Fields are applied only when supplied: non-null for reference fields and non-empty
            // for the two user IDs. Omitted fields keep their stored values.
            if (orderUpdateInfo.Patient != null)
            {
                var patient = _patientManager.TryGetPatient(orderUpdateInfo.Patient.Id, false);
                // The new snapshot takes its key and Guid from the stored patient, and its names,
                // birth date, sex and pregnancy data from the request. Sex is mapped by member
                // name from the API enum to the internal one, so a name with no internal match
                // makes Enum.Parse throw.
                orderModel.Patient = new PatientSnapshot(
                    patient.Key,
                    patient.Guid,
                    orderUpdateInfo.Patient.FirstName,
                    orderUpdateInfo.Patient.LastName,
                    orderUpdateInfo.Patient.BirthDate,
                    (Sex)Enum.Parse(typeof(Sex), Enum.GetName(typeof(Types.Patient.Sex), orderUpdateInfo.Patient.Sex)))
                {
                    IsPatientPregnant = orderUpdateInfo.Patient.IsPatientPregnant,
                    WeekOfPregnancy = orderUpdateInfo.Patient.WeekOfPregnancy
                };
            }

            if (orderUpdateInfo.DescriptorLogicalName != null)
            {
                var descriptor = _mediaBaseDescriptorManager.GetByLogicalName(orderUpdateInfo.DescriptorLogicalName);
                orderModel.OrderMediaType = descriptor;
            }

            if (orderUpdateInfo.Reason != null)
            {
                orderModel.Reason = orderUpdateInfo.Reason;
            }

            if (orderUpdateInfo.RequestingStation != null)
            {
                orderModel.RequestingStation = orderUpdateInfo.RequestingStation;
            }

            // Guid.Empty means no change, so this call cannot clear the indicating doctor.
            if (orderUpdateInfo.IndicatingDoctorId != Guid.Empty)
            {
                var doctor = _userManager.GetUserModel(orderUpdateInfo.IndicatingDoctorId);
                orderModel.IndicatingDoctor = doctor;
            }

            if (orderUpdateInfo.RadiologyTechId != Guid.Empty)
            {
                // A failure here, from the user lookup or from a model that is not
                // IAccessRadiologyTech (the cast throws), is only logged. The rest of the update
                // is still saved.
                try
                {
                    var doctor = _userManager.GetUserModel(orderUpdateInfo.RadiologyTechId);
                    ((IAccessRadiologyTech)orderModel).RadiologyTech = doctor;
                }
                catch (Exception ex)
                {
                    _logger.Warn("Exception while assinging RadiologyTech", ex);
                }
            }
            _orderManager.SaveOrder(orderModel);
            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost, Route("{orderId}/{state}"), ActionName("SetOrderState")]
        public OrderInfo SetOrderState(Guid orderId, OrderState state)
        {
            _logger.Info(string.Format("API method 'SetOrderState' called. OrderId: '{0}' - desired order state: '{1}'", orderId, state));
            var orderModel = _orderManager.GetOrderModel(orderId);
            // The API state is converted to the internal order state before the manager applies
            // it.
            _orderManager.SetOrderState(orderModel, state.ToFenterix());
            // The order is reloaded so the response reflects the state the manager actually
            // stored.
            var order = _orderManager.GetOrderModel(orderId);
            return _orderConverter.ToAppServiceDto(order, Request);
        }
    }
}
