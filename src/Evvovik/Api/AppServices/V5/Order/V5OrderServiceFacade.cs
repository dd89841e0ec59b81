/*
 * Exposes orders over HTTPS under v5/order, letting callers list open orders, fetch one by id,
 * create one, partially update one and change its state. Every action loads or builds an order
 * model through the order manager, changes it and saves it through that same manager. It then
 * returns the model converted by the order converter together with the current Request. Patients,
 * media descriptors and users are resolved through their own managers before they are attached to
 * the order. Update only touches a field when the request carries a value for it, so fields left
 * out keep their stored values.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.AppServicesTools.Framework;
using System.Linq;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Authentication;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.AppServices.V5.Order;
using Evvovik.Api.AppServices.V5.Types.Order;

namespace Evvovik.Api.AppServices.V5.Order
{
    [RoutePrefix("v5/order")]
    [SidexisLinkAuthenticator("FooBar")]
    [VelnoLin.Fundamentals.Authentication.RequireHttps]
    public class V5OrderServiceFacade : ApiController
    {
        /// <summary>
        /// The order manager
        /// </summary>
        readonly IOrderManager _orderManager;
        /// <summary>
        /// The patient manager
        /// </summary>
        readonly IPatientManager _patientManager;
        /// <summary>
        /// The media base descriptor manager.
        /// </summary>
        readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        /// <summary>
        /// The order converter
        /// </summary>
        readonly OrderConverter _orderConverter;
        /// <summary>
        /// The logger
        /// </summary>
        readonly ILogger _logger;
        /// <summary>
        /// The user manager.
        /// </summary>
        private readonly IUserManager _userManager;

        /// <summary>
        /// Dependencies are stored as given, and the logger is requested for the runtime type
        /// rather than for a fixed type.
        /// </summary>
        public V5OrderServiceFacade(ILoggerService loggerService, IOrderManager orderManager, IPatientManager patientManager, IMediaBaseDescriptorManager mediaBaseDescriptorManager,IUserManager userManager, OrderConverter orderConverter)
        {
            _orderManager = orderManager;
            _patientManager = patientManager;
            _userManager = userManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _orderConverter = orderConverter;
            _logger = loggerService.GetLogger(GetType());
        }

        [HttpGet]
        [Route("")]
        [ActionName("GetAllOrders")]
        public OrderInfo[] GetAll()
        {
            // Only open orders are listed, each converted separately with the current Request
            // handed to the converter.
            return _orderManager.GetOpenOrders(false)
                .Select(orderModel => _orderConverter.ToAppServiceDto(orderModel, Request)).ToArray();
        }

        [HttpGet]
        [Route("{orderId}")]
        [ActionName("GetOrder")]
        public OrderInfo Get(Guid orderId)
        {
            var orderModel = _orderManager.GetOrderModel(orderId);
            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost]
        [Route("")]
        [ActionName("CreateOrder")]
        public OrderInfo Create(OrderCreateInfo orderCreateInfo)
        {
            // The patient, media descriptor and execution mode are resolved from the request
            // before CreateOrderModel runs, and the new model is saved before it is converted and
            // returned.
            var patient = _patientManager.TryGetPatient(orderCreateInfo.PatientId, false);
            var orderMediaType = _mediaBaseDescriptorManager.GetByLogicalName(orderCreateInfo.DescriptorLogicalName);
            var orderExecutionMode = orderCreateInfo.ExecutionMode.ToFenterix();
            var orderModel = _orderManager.CreateOrderModel(patient, orderMediaType, orderExecutionMode);

            _orderManager.SaveOrder(orderModel);

            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        [HttpPost]
        [Route("{orderId}")]
        [ActionName("UpdateOrder")]
        public OrderInfo Update(Guid orderId, OrderUpdateInfo orderUpdateInfo)
        {
            // Partial update: each block below changes one order field only when the request
            // supplies it, and the single SaveOrder at the end persists all of those changes
            // together.
            var order = _orderManager.GetOrderModel(orderId);

            if (orderUpdateInfo.Patient != null)
            {
                var patientModel = _patientManager.TryGetPatient(orderUpdateInfo.Patient.Id, false);
                // The snapshot keeps the stored patient's key and Guid but takes names, birth
                // date, sex and pregnancy data from the request. Sex is mapped by member name, so
                // the API value's name is looked up in VelnoLin.Tools.Sex, and Enum.Parse throws
                // when the value has no name or no member of that name exists.
                order.Patient = new PatientSnapshot(
                    patientModel.Key, 
                    ((VelnoLin.Tools.IIdentifyable)patientModel).Guid, 
                    orderUpdateInfo.Patient.FirstName, 
                    orderUpdateInfo.Patient.LastName, 
                    orderUpdateInfo.Patient.BirthDate,
                    (VelnoLin.Tools.Sex)Enum.Parse(typeof(VelnoLin.Tools.Sex), System.Enum.GetName(typeof(Types.Patient.Sex), orderUpdateInfo.Patient.Sex))) { IsPatientPregnant = orderUpdateInfo.Patient.IsPatientPregnant, WeekOfPregnancy = orderUpdateInfo.Patient.WeekOfPregnancy };
            }

            if (orderUpdateInfo.DescriptorLogicalName != null)
            {
                var orderMediaType = _mediaBaseDescriptorManager.GetByLogicalName(orderUpdateInfo.DescriptorLogicalName);
                order.OrderMediaType = orderMediaType;
            }

            if (orderUpdateInfo.Reason != null)
            {
                order.Reason = orderUpdateInfo.Reason;
            }

            if (orderUpdateInfo.RequestingStation != null)
            {
                order.RequestingStation = orderUpdateInfo.RequestingStation;
            }

            // Guid.Empty means no change, so this call can replace the indicating doctor but
            // cannot clear it.
            if (orderUpdateInfo.IndicatingDoctorId != Guid.Empty)
            {
                var indicatingDoctor = _userManager.GetUserModel(orderUpdateInfo.IndicatingDoctorId);
                order.IndicatingDoctor = indicatingDoctor;
            }

            if (orderUpdateInfo.RadiologyTechId != Guid.Empty)
            {
                // Radiology tech gets assigned during 'in execution' (Range: Executed or ReadyForPerformance)
                // Could also happen that an radiology tech wants to start an slot of another radiology tech
                try
                {
                    // A failure while loading or assigning the tech is logged as a warning and
                    // swallowed, so the remaining fields are still applied and the order is still
                    // saved.
                    var radiologyTech = _userManager.GetUserModel(orderUpdateInfo.RadiologyTechId);
                    ((IAccessRadiologyTech)order).RadiologyTech = radiologyTech;
                }
                catch (Exception x)
                {
                    _logger.Warn("Exception while assinging RadiologyTech", x);
                }
            }

            // Execution mode is only overwritten when the client supplies one.
            if (orderUpdateInfo.ExecutionMode != null)
            {
                order.ExecutionMode = orderUpdateInfo.ExecutionMode.ToFenterix();
            }

            if (orderUpdateInfo.AnatomicRegions != null)
            {
                // A non-null list replaces the regions wholesale, so an empty list clears every
                // region, while null keeps them as they are.
                order.ClassicRegions.Clear();
                order.ClassicRegions.AddRange(orderUpdateInfo.AnatomicRegions);
            }

            _orderManager.SaveOrder(order);

            return _orderConverter.ToAppServiceDto(order, Request);
        }

        [HttpPost]
        [Route("{orderId}/{state}")]
        [ActionName("SetOrderState")]
        public OrderInfo SetOrderState(Guid orderId, OrderState state)
        {
            // The requested state is logged before anything is loaded, so the call is recorded
            // even when the lookup or the transition fails.
            _logger.Info($"API method 'SetOrderState' called. OrderId: '{orderId}' - desired order state: '{state}'");
            var order = _orderManager.GetOrderModel(orderId);
            // The API state is converted with ToFenterix, and the transition itself is left to the
            // order manager.
            _orderManager.SetOrderState(order, state.ToFenterix());

            // Reload order (resolve changes in workflow etc.)
            var updatedOrder = _orderManager.GetOrderModel(orderId);
            return _orderConverter.ToAppServiceDto(updatedOrder, Request);
        }
    }
}
