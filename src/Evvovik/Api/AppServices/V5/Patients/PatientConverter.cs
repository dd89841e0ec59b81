/*
 * Builds the app-service patient views from stored patient records. When an attending doctor is
 * set, it looks that doctor up, and it attaches an absolute URL for the patient's media list. Both
 * conversion paths call GetMediaListUrl, so their media links come from the secured base address
 * resolved from the current request.
 */
using System.Net.Http;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServices.V5.Types.Order;
using Evvovik.Api.AppServices.V5.Types.Patient;

namespace Evvovik.Api.AppServices.V5.Patients
{
    public class PatientConverter
    {
        private readonly IPatientDataService _patientDataService;
        private readonly IUserDataService _userDataService;
        private readonly ISecuredWebApiAddressResolver _addressResolver;

        public PatientConverter(IPatientDataService patientDataService, IUserDataService userDataService, ISecuredWebApiAddressResolver addressResolver)
        {
            _patientDataService = patientDataService;
            _userDataService = userDataService;
            _addressResolver = addressResolver;
        }

        public PatientInfo ToAppServiceDto(PatientDto patientDto, HttpRequestMessage request)
        {
            var dto = patientDto.AttendingDoctorId.HasValue ? _userDataService.GetByKey(patientDto.AttendingDoctorId.Value) : null;
            return patientDto.ToAppServiceDto(dto, GetMediaListUrl(patientDto, request));
        }

        /// <summary>
        /// Reloads the full patient record by the snapshot's Guid, then passes the record, its
        /// doctor and the snapshot itself on to the conversion.
        /// </summary>
        public OrderPatientInfo ToAppServiceDto(PatientSnapshot patient, HttpRequestMessage request)
        {
            var patientDto = _patientDataService.GetByGuid(patient.Guid);
            var attendingDoctor = patientDto.AttendingDoctorId.HasValue ? _userDataService.GetByKey(patientDto.AttendingDoctorId.Value) : null;

            return patientDto.ToAppServiceDto(attendingDoctor, patient, GetMediaListUrl(patientDto, request));
        }

        public string GetMediaListUrl(PatientDto patientDto, HttpRequestMessage request)
        {
            // The D format writes the Guid as 32 hex digits separated by hyphens, with no braces.
            return $"{_addressResolver.GetSecuredBaseAddress(request)}/V5/patient/{patientDto.Guid:D}/media";
        }
    }
}
