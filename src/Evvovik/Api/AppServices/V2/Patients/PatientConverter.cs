/*
 * Maps data-service patients to app-service patient records for the v2 API. Each record combines
 * the full user list with a per-patient media list URL built from the request's base address.
 */
using System;
using System.Net.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Patients
{
    public class PatientConverter
    {
        private readonly IUserDataService _userDataService;
        private readonly IWebApiAddressResolver _addressResolver;

        public PatientConverter(IUserDataService userDataService, IWebApiAddressResolver addressResolver)
        {
            _userDataService = userDataService;
            _addressResolver = addressResolver;
        }

        public PatientInfo ToAppServiceDto(PatientDto patientDto, HttpRequestMessage request)
        {
            return patientDto.ToAppServiceDto(_userDataService.GetAll(), GetMediaListUrl(patientDto, request));
        }

        public string GetMediaListUrl(PatientDto patientDto, HttpRequestMessage request)
        {
            return $"{_addressResolver.GetBaseAddress(request)}/{Constants.VersionRoutePrefix}/patient/{patientDto.Guid.ToString("D")}/media";
        }
    }
}
