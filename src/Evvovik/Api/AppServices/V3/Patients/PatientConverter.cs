using System;
using System.Net.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServices.V3.Types.Patient;

namespace Evvovik.Api.AppServices.V3.Patients
{
    /// <summary>
    /// Maps a stored patient to the V3 PatientInfo; its media list URL points at the V3 media route
    /// of that patient on the address the request came in on.
    /// </summary>
    public class PatientConverter
    {
        private readonly IWebApiAddressResolver _addressResolver;

        public PatientConverter(IWebApiAddressResolver addressResolver)
        {
            _addressResolver = addressResolver;
        }

        public PatientInfo ToAppServiceDto(PatientDto patientDto, HttpRequestMessage request)
        {
            return new PatientInfo
            {
                Id = patientDto.Guid,
                CardId = patientDto.CardId,
                FirstName = patientDto.FirstName,
                LastName = patientDto.LastName,
                // The two Sex enums share their names, not necessarily their numbers.
                Sex = (Sex) Enum.Parse(typeof(Sex), patientDto.Sex.ToString()),
                BirthDate = patientDto.BirthDate,
                EntryDate = patientDto.EntryDate,
                InsuranceNumber = patientDto.InsuranceNumber,
                LastMediaDate = patientDto.LatestMediaDate,
                MediaListUrl = $"{_addressResolver.GetBaseAddress(request)}/v3/patient/{patientDto.Guid:D}/media"
            };
        }
    }
}
