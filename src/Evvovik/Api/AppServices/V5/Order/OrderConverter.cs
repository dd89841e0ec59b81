using System.Linq;
using System.Net.Http;
using Evvovik.Api.AppServices.V5.Helper;
using Evvovik.Api.AppServices.V5.Media;
using Evvovik.Api.AppServices.V5.Patients;
using Evvovik.Api.AppServices.V5.Types.Order;
using Evvovik.Api.AppServices.V5.UsersAndRoles;
using DbContracts = VelnoLin.Business.OrderManagement.Contracts;


namespace Evvovik.Api.AppServices.V5.Order
{
   /// <summary>
   /// Converts internal order models into the public API order shape, delegating patient conversion
   /// to the injected PatientConverter.
   /// </summary>
   public class OrderConverter
   {
      private readonly PatientConverter _patientConverter;


      public OrderConverter(PatientConverter patientConverter)
      {
         _patientConverter = patientConverter;
      }


      /// <summary>
      /// The request is only passed on to the patient conversion.
      /// </summary>
      public Types.Order.OrderInfo ToAppServiceDto(DbContracts.IOrderModel orderModel, HttpRequestMessage request)
      {
         // IndicatingDoctor and RadiologyTech come out null when the user or its DTO is missing;
         // RadiologyTech is also null when the model does not implement IAccessRadiologyTech.
         return new OrderInfo
         {
            Id                   = orderModel.Guid,
            CreationTimeStamp    = orderModel.CreationTimeStamp,
            ExternalAccessionNumber = orderModel.ExternalAccessionNumber,
            ExternalOrderId      = orderModel.ExternalOrderId,
            OrderMediaType       = orderModel.OrderMediaType.ToAppServiceDto(),
            Patient              = _patientConverter.ToAppServiceDto(orderModel.Patient, request),
            Reason               = orderModel.Reason,
            RequestingStation    = orderModel.RequestingStation,
            /* 17305 Filtering: deprecated anatomic regions are more or less "hidden" to integration partners,
             * like not existing in database.
             * Filtering shall be done here, since this is the central point of conversion to AppService API;
             * no OpenAPI partner shall have access to deprecated anatomic regions. */
            AnatomicRegions      = orderModel.ClassicRegions.FilterAnatomicRegions().ToArray(),
            State                = ToAppServiceDto(orderModel.State),
            IndicatingDoctor     = orderModel.IndicatingDoctor?.UserDto?.ToApiType(),
            RadiologyTech        = (orderModel as DbContracts.IAccessRadiologyTech)?.RadiologyTech?.UserDto?.ToApiType(),

            // execution mode and scan mode
            ExecutionMode        = orderModel.ExecutionMode.ToAppServiceDto(),
            ScanMode             = orderModel.ScanMode.ToAppServiceDto()
         };
      }


      /// <summary>
      /// Reverse of Extensions.ToFenterix for state: any unmapped internal state throws rather than
      /// reaching the client.
      /// </summary>
      private OrderState ToAppServiceDto(VelnoLin.Tools.Order.OrderState orderState)
      {
         switch (orderState)
         {
            case VelnoLin.Tools.Order.OrderState.Scheduled:  return OrderState.scheduled;
            case VelnoLin.Tools.Order.OrderState.Accepted:   return OrderState.accepted;
            case VelnoLin.Tools.Order.OrderState.InProgress: return OrderState.inProgress;
            case VelnoLin.Tools.Order.OrderState.Completed:  return OrderState.completed;
            default:                                       throw new System.ArgumentOutOfRangeException(nameof(orderState));
         }
      }
   }
}
