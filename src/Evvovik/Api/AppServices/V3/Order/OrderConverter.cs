/*
 * Converts an order model into the API OrderInfo for responses. The patient is reloaded through
 * the patient data service using the Guid of the order's patient and converted with the request
 * for context. The state is remapped to the API enum. The indicating doctor and the radiology tech
 * are included only when present.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Routing;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Order;
using Evvovik.Api.AppServices.V3.Media;
using Evvovik.Api.AppServices.V3.Patients;
using Evvovik.Api.AppServices.V3.Types.Helper;
using Evvovik.Api.AppServices.V3.Types.Order;
using Evvovik.Api.AppServices.V3.UsersAndRoles;

namespace Evvovik.Api.AppServices.V3.Order
{
    public class OrderConverter
    {
        private readonly PatientConverter _patientConverter;
        private readonly IPatientDataService _patientDataService;

        public OrderConverter(PatientConverter patientConverter, IPatientDataService patientDataService)
        {
            _patientConverter = patientConverter;
            _patientDataService = patientDataService;
        }

        public OrderInfo ToAppServiceDto(IOrderModel orderModel, HttpRequestMessage request)
        {
            var orderInfo = new OrderInfo
            {
                Id = orderModel.Guid,
                CreationTimeStamp = orderModel.CreationTimeStamp,
                ExternalAccessionNumber = orderModel.ExternalAccessionNumber,
                ExternalOrderId = orderModel.ExternalOrderId,
                OrderMediaType = orderModel.OrderMediaType.ToAppServiceDto()
            };
            // Only the Guid of the order's patient is used here. Every other patient field comes
            // from what the data service returns for that Guid.
            orderInfo.Patient = _patientConverter.ToAppServiceDto(_patientDataService.GetByGuid(orderModel.Patient.Guid), request);
            orderInfo.Reason = orderModel.Reason;
            orderInfo.RequestingStation = orderModel.RequestingStation;
            orderInfo.AnatomicRegions = orderModel.ClassicRegions.FilterAnatomicRegions().ToArray();
            orderInfo.State = ToAppServiceDto(orderModel.State);
            orderInfo.IndicatingDoctor = orderModel.IndicatingDoctor?.UserDto?.ToApiType();
            // RadiologyTech is set only when the model also implements IAccessRadiologyTech and
            // every link in the chain is non-null. Otherwise it stays null.
            orderInfo.RadiologyTech = ((orderModel as IAccessRadiologyTech)?.RadiologyTech?.UserDto)?.ToApiType();
            return orderInfo;
        }

        /// <summary>
        /// The mapping is Scheduled to Opened, Accepted to Pending, InProgress to Committed and
        /// Completed to Closed. Any other state throws, which fails the whole conversion. For
        /// example, GetAll fails if any open order has such a state.
        /// </summary>
        private Types.Order.OrderState ToAppServiceDto(VelnoLin.Tools.Order.OrderState orderState)
        {
            switch (orderState)
            {
                case VelnoLin.Tools.Order.OrderState.Scheduled:
                    return Types.Order.OrderState.Opened;
                case VelnoLin.Tools.Order.OrderState.Accepted:
                    return Types.Order.OrderState.Pending;
                case VelnoLin.Tools.Order.OrderState.InProgress:
                    return Types.Order.OrderState.Committed;
                case VelnoLin.Tools.Order.OrderState.Completed:
                    return Types.Order.OrderState.Closed;
                default:
                    throw new ArgumentOutOfRangeException("orderState");
            }
        }
    }
}
