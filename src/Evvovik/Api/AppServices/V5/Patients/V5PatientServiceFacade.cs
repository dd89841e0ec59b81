/*
 * Exposes patients under v5/patient, letting callers fetch one by id, run a paged search, and
 * create or update a patient. Reads and writes go through the patient data service, and results
 * are converted to API DTOs with the current Request. Create and update first resolve the
 * attending doctor, either matching an existing user by name or saving a new one with the Doctor
 * role, and pass its key into the DTO being saved. Validation faults raised by the data service on
 * save are turned into HTTP error responses.
 */
using System;
using System.ServiceModel;
using System.Web.Http;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Authentication;
using Evvovik.Api.AppServices.V5.Patients;
using Evvovik.Api.AppServices.V5.Types.Patient;
using Evvovik.Api.AppServicesTools.Framework;
using System.Linq;
using VelnoLin.Data.Dto;

namespace Evvovik.Api.AppServices.V5.Patients
{
    [RoutePrefix("v5/patient")]
    [SidexisLinkAuthenticator("FooBar")]
    [VelnoLin.Fundamentals.Authentication.RequireHttps]
    public class V5PatientServiceFacade : ApiController
    {
        readonly IPatientDataService _patientDataService;
        readonly IUserDataService _userDataService;
        readonly IRoleDataService _roleDataService;
        readonly PatientConverter _patientConverter;

        public V5PatientServiceFacade(IPatientDataService patientDataService, IUserDataService userDataService, IRoleDataService roleDataService, PatientConverter patientConverter)
        {
            _patientDataService = patientDataService;
            _userDataService = userDataService;
            _roleDataService = roleDataService;
            _patientConverter = patientConverter;
        }

        [HttpGet]
        [Route("{id}")]
        [ActionName("GetPatient")]
        public Types.Patient.PatientInfo Get(Guid id)
        {
            // A missing patient comes back as null here and is turned into a 404 that names the
            // id.
            var patient = TryGetPatient(id);
            if (patient == null)
            {
                throw this.HttpException(System.Net.HttpStatusCode.NotFound, $"Patient with id '{id}' was not found");
            }

            return _patientConverter.ToAppServiceDto(patient, Request);
        }

        [HttpGet]
        [Route("")]
        [ActionName("PatientList")]
        public Types.Patient.PatientList List(string pageSize, string pageIndex, string firstName = null, string lastName = null, DateTime? dateOfBirth = null, DateTime? dateOfLastMedia = null, string cardId = null, string orderBy = null, string orderDirection = null, string searchMode = null)
        {
            // Each parameter is parsed or validated in turn, and SelectMany threads the earlier
            // values into a growing anonymous object, so result.Value ends up holding all of them.
            // Page size and index must lie in 0..int.MaxValue. orderBy is mapped from API names to
            // field names, for example dateOfLastMedia to LatestMediaDate and null to null.
            // Direction defaults to Ascending and search mode to OR, while both dates pass through
            // unparsed.
            var result = pageSize.ToInt("pageSize").InRange(0, int.MaxValue)
                    .SelectMany(pageSizeValue => pageIndex.ToInt("pageIndex").InRange(0, int.MaxValue),
                        (pageSizeValue, pageIndexValue) => new { pageSizeValue, pageIndexValue })
                    .SelectMany(s => firstName.ToSearchString("firstName"), (s, firstNameValue) => new { s.pageSizeValue, s.pageIndexValue, firstNameValue })
                    .SelectMany(s => lastName.ToSearchString("lastName"), (s, lastNameValue) => new { s.pageSizeValue, s.pageIndexValue, s.firstNameValue, lastNameValue })
                    .SelectMany(d => orderBy.ToMappedValues("orderBy", new[] { Tuple.Create<string, string>(null, null), Tuple.Create("firstName", "FirstName"), Tuple.Create("lastName", "LastName"), Tuple.Create("dateOfBirth", "BirthDate"), Tuple.Create("cardId", "CardId"), Tuple.Create("dateOfLastMedia", "LatestMediaDate") }), (d, orderByValue) => new { d.pageSizeValue, d.pageIndexValue, d.firstNameValue, d.lastNameValue, orderByValue })
                    .SelectMany(d => orderDirection.ToEnum("orderDirection", Types.Patient.SearchOrder.Ascending), (d, orderDirectionValue) => new { d.pageSizeValue, d.pageIndexValue, d.firstNameValue, d.lastNameValue, d.orderByValue, orderDirectionValue })
                    .SelectMany(s => searchMode.ToEnum("searchMode", Types.Patient.SearchMode.OR), (s, searchModeValue) => new { s.pageSizeValue, s.pageIndexValue, dateOfBirthValue = dateOfBirth, dateOfLastMediaValue = dateOfLastMedia, s.firstNameValue, s.lastNameValue, s.orderByValue, s.orderDirectionValue, searchModeValue });

            VelnoLin.Tools.Extensions.Query.QueryList searchFilter;
            VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator;
            string like;
            // OR mode matches text with Like and wraps the value in %, so firstName ann becomes
            // %ann% and one matching field is enough. Other modes require an exact Eq match on
            // every given field.
            if (result.Value.searchModeValue == SearchMode.OR)
            {
                searchFilter = new VelnoLin.Tools.Extensions.Query.OrQueryList();
                queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like;
                like = "%";
            }
            else
            {
                searchFilter = new VelnoLin.Tools.Extensions.Query.AndQueryList();
                queryOperator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Eq;
                like = string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(result.Value.firstNameValue))
            {
                searchFilter.AddQueryEntry("FirstName", like + result.Value.firstNameValue + like, queryOperator);
            }

            if (!string.IsNullOrWhiteSpace(result.Value.lastNameValue))
            {
                searchFilter.AddQueryEntry("LastName", like + result.Value.lastNameValue + like, queryOperator);
            }

            // Dates always use Eq, whatever the search mode.
            if (result.Value.dateOfBirthValue.HasValue)
            {
                searchFilter.AddQueryEntry("BirthDate", result.Value.dateOfBirthValue.Value, VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Eq);
            }

            if (result.Value.dateOfLastMediaValue.HasValue)
            {
                searchFilter.AddQueryEntry("LatestMediaDate", result.Value.dateOfLastMediaValue.Value, VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Eq);
            }

            // A filter with no entries is swapped for an empty AND list, so an OR search without
            // name or date criteria becomes an AND list before the card id and ordering are added.
            if (searchFilter.QueryElements.Count == 0)
            {
                searchFilter = new VelnoLin.Tools.Extensions.Query.AndQueryList();
            }

            // The card id is taken raw rather than through ToSearchString, and it is added as a
            // nested OR list using the current mode's operator and wildcards, then combined with
            // the other entries by the outer list.
            if (!string.IsNullOrWhiteSpace(cardId))
            {
                var subList = new VelnoLin.Tools.Extensions.Query.OrQueryList();
                subList.AddQueryEntry("CardId", like + cardId + like, queryOperator);
                searchFilter.AddSubQueryList(subList);
            }

            // Ordering is added only when orderBy mapped to a non-empty field name, so
            // orderDirection alone has no effect.
            if (!string.IsNullOrWhiteSpace(result.Value.orderByValue))
            {
                var queryOrderType = result.Value.orderDirectionValue == SearchOrder.Ascending ? VelnoLin.Tools.Extensions.Query.QueryOrderType.Ascending : VelnoLin.Tools.Extensions.Query.QueryOrderType.Descending;
                searchFilter.AddOrderByEntry(result.Value.orderByValue, queryOrderType);
            }

            // The page and the count use the same filter, so OverallCount is the number of matches
            // across all pages.
            var patients = _patientDataService.SearchPatients(searchFilter, result.Value.pageSizeValue, result.Value.pageIndexValue, false).Select(patientDto => _patientConverter.ToAppServiceDto(patientDto, Request)).ToArray();
            var overallCount = _patientDataService.PostPatientQueryCount(searchFilter, false);

            return new Types.Patient.PatientList { Patients = patients, OverallCount = overallCount };
        }

        [HttpPut]
        [Route("")]
        [ActionName("CreatePatient")]
        public Types.Patient.PatientInfo Create(PatientInfoCreate patientInfo)
        {
            try
            {
                // The doctor is resolved first so its key can go into the saved DTO, and a null
                // key means no attending doctor.
                var attendingDoctorKey = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);

                var patient = _patientDataService.Save(patientInfo.ToDataServiceDto(attendingDoctorKey));

                return _patientConverter.ToAppServiceDto(patient, Request);
            }
            catch (FaultException<ValidationResult> fex)
            {
                // Validation faults from the save become an error response built from the fault's
                // detail.
                throw this.CreateResponseException(fex.Detail);
            }
        }

        [HttpPost]
        [Route("")]
        [ActionName("UpdatePatient")]
        public Types.Patient.PatientInfo Update(PatientInfoUpdate patientInfo)
        {
            try
            {
                // The stored patient is loaded first because the update DTO is built from it. The
                // 404 and read-only 417 thrown here are not FaultExceptions, so they pass through
                // the catch below unchanged.
                var databasePatient = TryGetPatient(patientInfo.Id);

                if (databasePatient == null)
                    throw this.HttpException(System.Net.HttpStatusCode.NotFound, $"Patient with id {patientInfo.Id} was not found.");

                if (databasePatient.IsReadOnly())
                {
                    throw this.HttpException(System.Net.HttpStatusCode.ExpectationFailed, "Cannot modify a read only patient.");
                }

                var attendingDoctorKey = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);

                var patient = _patientDataService.Save(patientInfo.ToDataServiceDto(databasePatient, attendingDoctorKey));

                return _patientConverter.ToAppServiceDto(patient, Request);
            }
            catch (FaultException<ValidationResult> fex)
            {
                // Validation faults become a 417 whose message appends each violation after the
                // text Violations:, separated by commas.
                throw this.HttpException(System.Net.HttpStatusCode.ExpectationFailed, fex.Detail.Violations.Aggregate("Violations: ", (curr, next) => curr + ", " + next));
            }
        }

        VelnoLin.Data.Dto.PatientDto TryGetPatient(Guid key)
        {
            return _patientDataService.GetByGuid(key);
        }

        int? TryGetOrCreateAttendingDoctor(Types.UsersAndRoles.UserInfo attendingDoctor)
        {
            // No doctor is resolved when the object is missing or both names are blank, but either
            // name alone is enough to continue.
            if (attendingDoctor == null || string.IsNullOrWhiteSpace(attendingDoctor.FirstName) && string.IsNullOrWhiteSpace(attendingDoctor.LastName))
            {
                return null;
            }

            // Users are looked up by last name with an empty first name, and the first one whose
            // first name matches exactly, case included, is taken, so with several matches only
            // the first one counts.
            var attendingDoctorUser = _userDataService.GetUsersByName(string.Empty, attendingDoctor.LastName, true)
                .FirstOrDefault(dto => dto.FirstName == attendingDoctor.FirstName);

            if (attendingDoctorUser != null)
            {
                // An existing user who lacks the Doctor role, compared ignoring case, is rejected
                // rather than given the role.
                if (attendingDoctorUser.Roles.All(roleDto => !VelnoLin.Tools.Types.RoleNames.Doctor.ToString().Equals(roleDto.RoleName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw this.BadRequestException("AttendingDoctor.RoleName");
                }

                return attendingDoctorUser.Key;
            }

            // With no matching user, a new one is created, and the Doctor role is looked up by its
            // name so it can be attached.
            var role = _roleDataService.GetUserRoleByName(VelnoLin.Tools.Types.RoleNames.Doctor.ToString());

            // A new doctor gets only the Doctor role and just the names from the request.
            var user = new VelnoLin.Data.Dto.UserDto
            {
                Guid = Guid.NewGuid(),
                FirstName = attendingDoctor.FirstName,
                LastName = attendingDoctor.LastName,
                Roles = role.AsEnumerable().ToList()
            };

            // The key returned is the one from the saved user that Save hands back.
            return _userDataService.Save(user).Key;
        }
    }
}
