/*
 * Exposes orders over HTTP under v2/order: read one by Guid, create one, update selected fields
 * and set its state. Each action gets an IOrderModel from the order manager, builds or changes it,
 * saves it through the manager and returns it converted by OrderConverter with the current
 * Request. Patients are resolved through the patient manager, and media types through the
 * descriptor manager by logical name. No action here checks for a missing order, patient or
 * descriptor; what happens then is left to the managers.
 */
namespace Evvovik.Api.AppServices.V2.Order
{
    using System;
    using System.Web.Http;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts;
    using Types = Evvovik.Api.AppServices.V2.Types;

    /// <summary>
    ///     API-Facade für den Zugriff auf die V2-Aufträge.
    /// </summary>
    [RoutePrefix("v2/order")]
    public class V2OrderServiceFacade : ApiController
    {
        private readonly IOrderManager _orderManager;
        private readonly IPatientManager _patientManager;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly OrderConverter _orderConverter;

        /// <summary>
        ///     Initializes a new instance of the <see cref="V2OrderServiceFacade" /> class.
        /// </summary>
        /// <param name="orderManager">Auftrag-Manager.</param>
        /// <param name="patientManager">Patienten-Manager.</param>
        /// <param name="mediaBaseDescriptorManager">Medien-Eigenschaften-Manager.</param>
        /// <param name="orderConverter">Order-Konverter für Model-DTO-Converting.</param>
        public V2OrderServiceFacade(IOrderManager orderManager, IPatientManager patientManager, IMediaBaseDescriptorManager mediaBaseDescriptorManager, OrderConverter orderConverter)
        {
            // The four dependencies are stored without checks, so a null one only shows up when an
            // action uses it.
            _orderManager = orderManager;
            _patientManager = patientManager;
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            _orderConverter = orderConverter;
        }

        /// <summary>
        ///     Gibt den Auftrag zu der übergebenen GUID zurück.
        /// </summary>
        /// <param name="orderId">GUID des zu suchenden Auftrages.</param>
        /// <returns>Der gefundene Auftrag.</returns>
        [HttpGet]
        [Route("{orderId}")]
        [ActionName("GetOrder")]
        public Types.Order.OrderInfo Get(Guid orderId)
        {
            // There is no not-found branch; an unknown orderId is handled, or not, by
            // GetOrderModel and the converter.
            var orderModel = _orderManager.GetOrderModel(orderId);
            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        /// <summary>
        ///     Erstellt einen neuen Auftrag.
        /// </summary>
        /// <param name="orderCreateInfo">Auftrags-Erstell-Info DTO.</param>
        /// <returns>Neu erstellter Auftrag.</returns>
        [HttpPost]
        [Route("")]
        [ActionName("CreateOrder")]
        public Types.Order.OrderInfo Create(Types.Order.OrderCreateInfo orderCreateInfo)
        {
            // The patient id comes from the request body, and the lookup result goes to
            // CreateOrderModel with no null check here.
            var patientModel = _patientManager.TryGetPatient(orderCreateInfo.PatientId, false);
            var mediaBaseDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(orderCreateInfo.DescriptorLogicalName);

            // Orders created through this endpoint always use the AutoAccept mode.
            var orderModel = _orderManager.CreateOrderModel(patientModel, mediaBaseDescriptorModel, VelnoLin.Tools.Order.OrderExecutionMode.AutoAccept);
            // The order is saved before conversion, so the response describes the stored order.
            _orderManager.SaveOrder(orderModel);

            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        /// <summary>
        ///     Aktualisiert einen Auftrag.
        /// </summary>
        /// <param name="orderId">GUID des zu suchenden Auftrages.</param>
        /// <param name="orderUpdateInfo">Auftrags-Aktualisierung-Info DTO.</param>
        /// <returns>Aktualisierte Auftrag.</returns>
        [HttpPost]
        [Route("{orderId}")]
        [ActionName("UpdateOrder")]
        public Types.Order.OrderInfo Update(Guid orderId, Types.Order.OrderUpdateInfo orderUpdateInfo)
        {
            // The update works on the loaded model and changes only fields whose update value is
            // not null, so null means keep the stored value.
            var orderModel = _orderManager.GetOrderModel(orderId);

            if (orderUpdateInfo.Patient != null)
            {
                // Only Key and Guid are taken from the stored patient. All other snapshot data
                // comes from the request body.
                var updatePatientModel = _patientManager.TryGetPatient(orderUpdateInfo.Patient.Id, false);

                // Sex is mapped by member name. Enum.GetName finds the name in the app-service
                // enum, and Enum.Parse looks up that name in the tools enum. An undefined value
                // makes GetName return null and Parse throw, and a name missing from the target
                // enum also makes Parse throw. The response reloads the patient record by Guid, so
                // names sent here do not appear in the returned DTO.
                orderModel.Patient = new PatientSnapshot(updatePatientModel.Key, updatePatientModel.Guid, orderUpdateInfo.Patient.FirstName, orderUpdateInfo.Patient.LastName, orderUpdateInfo.Patient.BirthDate,
                    (VelnoLin.Tools.Sex)Enum.Parse(typeof(VelnoLin.Tools.Sex), Enum.GetName(typeof(Types.Patient.Sex), orderUpdateInfo.Patient.Sex)))
                                     {
                                         // The pregnancy fields are set after the constructor
                                         // runs, in the object initializer.
                                         IsPatientPregnant = orderUpdateInfo.Patient.IsPatientPregnant,
                                         WeekOfPregnancy = orderUpdateInfo.Patient.WeekOfPregnancy
                                     };
            }

            if (orderUpdateInfo.DescriptorLogicalName != null)
            {
                var updateMediaBaseDescriptorModel = _mediaBaseDescriptorManager.GetByLogicalName(orderUpdateInfo.DescriptorLogicalName);

                // The descriptor is replaced as a whole by the one found for the new logical name.
                orderModel.OrderMediaType = updateMediaBaseDescriptorModel;
            }

            if (orderUpdateInfo.Reason != null)
            {
                // Only null keeps the old reason; an empty string overwrites it.
                orderModel.Reason = orderUpdateInfo.Reason;
            }

            if (orderUpdateInfo.RequestingStation != null)
            {
                // As with Reason, an empty string replaces the stored station and only null keeps
                // it.
                orderModel.RequestingStation = orderUpdateInfo.RequestingStation;
            }

            // All accepted changes are saved together in one SaveOrder call after every field is
            // applied.
            _orderManager.SaveOrder(orderModel);

            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }

        /// <summary>
        ///     Setzt den Auftragsstatus
        /// </summary>
        /// <param name="orderId">GUID des zu suchenden Auftrages.</param>
        /// <param name="state">Auftragsstatus</param>
        /// <returns>Aktualisierte Auftrag.</returns>
        [HttpPost]
        [Route("{orderId}/{state}")]
        [ActionName("SetOrderState")]
        public Types.Order.OrderInfo SetOrderState(Guid orderId, Types.Order.OrderState state)
        {
            var orderModelforStateChange = _orderManager.GetOrderModel(orderId);
            // ToFenterix maps the four app-service states and throws ArgumentOutOfRangeException
            // for any other value, before the manager is called.
            _orderManager.SetOrderState(orderModelforStateChange, state.ToFenterix());

            // The order is read again after the state change, so the response is built from the
            // order as stored, not from the instance passed to SetOrderState.
            var orderModel = _orderManager.GetOrderModel(orderId);
            return _orderConverter.ToAppServiceDto(orderModel, Request);
        }
    }
}
