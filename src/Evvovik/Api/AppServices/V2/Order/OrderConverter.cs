/*
 * Turns an order-manager model into the app-service OrderInfo DTO. Most fields are copied
 * directly. The media type goes through its own ToAppServiceDto extension, and the state goes
 * through a private switch. The patient is not taken from the order's own data. Only its Guid is
 * used, to reload the stored patient record through the patient data service, and the injected
 * PatientConverter converts that record together with the HTTP request.
 */
namespace Evvovik.Api.AppServices.V2.Order
{
    using System.Linq;
    using System.Net.Http;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Data.PatientManagement.Contracts;
    using Patients;
    using Evvovik.Api.AppServices.V2.Media;

    /// <summary>
    ///     Statische Erweiterung der App-Service-Order-/Patient-Dtos.
    /// </summary>
    public class OrderConverter
    {
        /// <summary>
        /// Works with _patientDataService as a pair: the order supplies only the patient Guid, and
        /// these two turn it into the patient DTO.
        /// </summary>
        private readonly PatientConverter _patientConverter;
        private readonly IPatientDataService _patientDataService;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OrderConverter" /> class.
        /// </summary>
        /// <param name="patientConverter">Patienten Konverter.</param>
        /// <param name="patientDataService">Patienten-Daten-Service.</param>
        public OrderConverter(PatientConverter patientConverter, IPatientDataService patientDataService)
        {
            _patientConverter = patientConverter;
            _patientDataService = patientDataService;
        }

        /// <summary>
        ///     Patienten-Model wird in Patienten-Info umgewandelt.
        /// </summary>
        /// <param name="that">Order-Manager-Model (nutzt SemanticIds statt Dtos)</param>
        /// <param name="request">Http-Request, verwendet um Medien-Url zu bilden.</param>
        /// <returns>Patienten-Info-DTO für App-Service-API</returns>
        public Types.Order.OrderInfo ToAppServiceDto(IOrderModel that, HttpRequestMessage request)
        {
            // ClassicRegions is copied into a new array by LINQ ToArray, so later changes to the
            // model's collection do not show in the DTO. The result of GetByGuid goes to the
            // patient converter as it is, with no check here.
            return new Types.Order.OrderInfo
                   {
                       Id = that.Guid,
                       CreationTimeStamp = that.CreationTimeStamp,
                       ExternalAccessionNumber = that.ExternalAccessionNumber,
                       ExternalOrderId = that.ExternalOrderId,
                       OrderMediaType = that.OrderMediaType.ToAppServiceDto(),
                       Patient = _patientConverter.ToAppServiceDto(_patientDataService.GetByGuid(that.Patient.Guid), request),
                       Reason = that.Reason,
                       RequestingStation = that.RequestingStation,
                       ClassicRegions = that.ClassicRegions.ToArray(),
                       State = ToAppServiceDto(that.State)
                   };
        }

        /// <summary>
        ///     Auftrag OrderState wird um den AppServiceDto
        /// </summary>
        /// <param name="that">Order-State</param>
        /// <returns>AppServiceDto OrderState</returns>
        private Types.Order.OrderState ToAppServiceDto(VelnoLin.Tools.Order.OrderState that)
        {
            // Mirrors ToFenterix in Order/Extensions in reverse. Each of the four states maps to
            // the lower-case member of the same name, e.g. InProgress to inProgress. Any other
            // value throws ArgumentOutOfRangeException, so a state added to either enum needs both
            // switches extended.
            switch (that)
            {
                case VelnoLin.Tools.Order.OrderState.Accepted:
                    return Types.Order.OrderState.accepted;
                case VelnoLin.Tools.Order.OrderState.Completed:
                    return Types.Order.OrderState.completed;
                case VelnoLin.Tools.Order.OrderState.Scheduled:
                    return Types.Order.OrderState.scheduled;
                case VelnoLin.Tools.Order.OrderState.InProgress:
                    return Types.Order.OrderState.inProgress;
                default:
                    throw new System.ArgumentOutOfRangeException("that");
            }
        }
    }
}
