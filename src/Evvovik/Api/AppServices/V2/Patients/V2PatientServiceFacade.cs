/*
 * Serves the v2 patient endpoints: fetch one patient by GUID, list patients page by page with
 * search and ordering, and create or update patients. List parses and checks the query parameters
 * first, then builds a query list that the patient data service runs for both the page and the
 * overall count. Every patient leaving the controller passes through PatientConverter with the
 * current request, so its media URL matches the caller's address. Create and Update first resolve
 * the attending doctor by name, reusing a matching user or creating one with the doctor role.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.Web.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V2.Types.Patient;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V2.Patients
{
    [RoutePrefix(Constants.VersionRoutePrefix + "/patient")]
    public class V2PatientServiceFacade : ApiController
    {
        private readonly IPatientDataService _patientDataService;
        private readonly IUserDataService _userDataService;
        private readonly IRoleDataService _roleDataService;
        private readonly PatientConverter _patientConverter;

        public V2PatientServiceFacade(
            IPatientDataService patientDataService, 
            IUserDataService userDataService, 
            IRoleDataService roleDataService, 
            PatientConverter patientConverter
        )
        {
            _patientDataService = patientDataService;
            _userDataService = userDataService;
            _roleDataService = roleDataService;
            _patientConverter = patientConverter;
        }

        [HttpGet]
        [Route("{id}")]
        [ActionName("GetPatient")]
        public PatientInfo Get(Guid id)
        {
            var patient = TryGetPatient(id);
            // A missing patient is answered with 404 Not Found rather than an empty body.
            if (patient == null)
            {
                throw this.HttpException(HttpStatusCode.NotFound, $"Patient with id '{id}' was not found");
            }

            return _patientConverter.ToAppServiceDto(patient, Request);
        }

        [HttpGet]
        [Route("")]
        [ActionName("PatientList")]
        public PatientList List(string pageSize, string pageIndex, string firstName = null, string lastName = null, DateTime? dateOfBirth = null, DateTime? dateOfLastMedia = null, string cardId = null, string orderBy = null, string orderDirection = null, string searchMode = null)
        {
            // Page size and index must parse as non-negative integers, and the names go through
            // search-string checks. orderBy is mapped from public field names to data columns,
            // with an absent value staying null. Direction and mode fall back to their enum
            // defaults, and the dates pass through unchanged.
            var parameters =
                from pageSizeValue in Transform.InRange(Transform.ToInt(pageSize, nameof(pageSize), null), 0, int.MaxValue)
                from pageIndexValue in Transform.InRange(Transform.ToInt(pageIndex, nameof(pageIndex), null), 0, int.MaxValue)
                from firstNameValue in Transform.ToSearchString(firstName, nameof(firstName))
                from lastNameValue in Transform.ToSearchString(lastName, nameof(lastName))
                from orderByValue in Transform.ToMappedValues(orderBy, nameof(orderBy), new[]
                {
                    Tuple.Create<string, string>(null, null),
                    Tuple.Create("firstName", "FirstName"),
                    Tuple.Create("lastName", "LastName"),
                    Tuple.Create("dateOfBirth", "BirthDate"),
                    Tuple.Create("cardId", "CardID"),
                    Tuple.Create("dateOfLastMedia", "LatestMediaDate")
                })
                from orderDirectionValue in Transform.ToEnum(orderDirection, nameof(orderDirection), default(SearchOrder))
                from searchModeValue in Transform.ToEnum(searchMode, nameof(searchMode), default(SearchMode))
                select new
                {
                    pageSizeValue,
                    pageIndexValue,
                    dateOfBirthValue = dateOfBirth,
                    dateOfLastMediaValue = dateOfLastMedia,
                    firstNameValue,
                    lastNameValue,
                    orderByValue,
                    orderDirectionValue,
                    searchModeValue
                };

            QueryList queryList;
            QueryOperator queryOperator;
            string wildcard;
            // The default search mode is a loose search: any criterion may match (OR) and names
            // match as substrings, so firstName Jo becomes FirstName LIKE %Jo%. Any other mode
            // needs every criterion to match exactly.
            if (parameters.Value.searchModeValue == default(SearchMode))
            {
                queryList = new OrQueryList();
                queryOperator = QueryOperator.Like;
                wildcard = "%";
            }
            else
            {
                queryList = new AndQueryList();
                queryOperator = QueryOperator.Eq;
                wildcard = "";
            }

            if (!string.IsNullOrWhiteSpace(parameters.Value.firstNameValue))
            {
                queryList.AddQueryEntry("FirstName", wildcard + parameters.Value.firstNameValue + wildcard, queryOperator);
            }

            if (!string.IsNullOrWhiteSpace(parameters.Value.lastNameValue))
            {
                queryList.AddQueryEntry("LastName", wildcard + parameters.Value.lastNameValue + wildcard, queryOperator);
            }

            // Dates are always compared for equality, whatever the search mode.
            if (parameters.Value.dateOfBirthValue.HasValue)
            {
                queryList.AddQueryEntry("BirthDate", parameters.Value.dateOfBirthValue.Value, QueryOperator.Eq);
            }

            if (parameters.Value.dateOfLastMediaValue.HasValue)
            {
                queryList.AddQueryEntry("LatestMediaDate", parameters.Value.dateOfLastMediaValue.Value, QueryOperator.Eq);
            }

            // An empty list is replaced by a fresh AND list. With no name or date criteria, the
            // card-id sub-list and the ordering therefore attach to an AND list regardless of
            // search mode.
            if (queryList.QueryElements.Count == 0)
            {
                queryList = new AndQueryList();
            }

            // Card id is matched whether it is internal or external, and always combined with the other criteria.
            if (!string.IsNullOrWhiteSpace(cardId))
            {
                // Uses the same wildcard and operator as the name criteria, and the sub-list joins
                // the outer list under that list's own AND or OR.
                var cardIdQueryList = new OrQueryList();
                cardIdQueryList.AddQueryEntry("CardId", wildcard + cardId + wildcard, queryOperator);
                queryList.AddSubQueryList(cardIdQueryList);
            }

            if (!string.IsNullOrWhiteSpace(parameters.Value.orderByValue))
            {
                // Only the default direction sorts ascending; every other SearchOrder value sorts
                // descending.
                var orderType = parameters.Value.orderDirectionValue == default(SearchOrder) ? QueryOrderType.Ascending : QueryOrderType.Descending;
                // Internal and external card ids sort together, as they share one column.
                if (parameters.Value.orderByValue == "CardID")
                {
                    // The mapped name CardID is replaced with the CardId column name used by the
                    // card-id filter above.
                    queryList.AddOrderByEntry("CardId", orderType);
                }
                else
                {
                    queryList.AddOrderByEntry(parameters.Value.orderByValue, orderType);
                }
            }

            // The same query list drives both the page fetch and the count, so OverallCount covers
            // all matches while Patients holds only the requested page.
            var appServicePatients = _patientDataService.SearchPatients(queryList, parameters.Value.pageSizeValue, parameters.Value.pageIndexValue, false).Select(it => _patientConverter.ToAppServiceDto(it, Request)).ToArray();
            return new PatientList { OverallCount = _patientDataService.PostPatientQueryCount(queryList, false), Patients = appServicePatients};
        }

        [HttpPut]
        [Route("")]
        [ActionName("CreatePatient")]
        public PatientInfo Create(PatientInfoCreate patientInfo)
        {
            try
            {
                // The doctor is resolved or created before saving, and its key, possibly null, is
                // passed into the data-service record.
                var attendingDoctorId = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);
                var dataServicePatient = _patientDataService.Save(patientInfo.ToDataServiceDto(attendingDoctorId));
                return _patientConverter.ToAppServiceDto(dataServicePatient, Request);
            }
            catch (FaultException<VelnoLin.Data.Services.Contracts.Base.ValidationResult> validationException)
            {
                // A validation fault from saving is answered with a response built from the
                // fault's validation result.
                throw this.CreateResponseException(validationException.Detail);
            }
        }

        [HttpPost]
        [Route("")]
        [ActionName("UpdatePatient")]
        public PatientInfo Update(PatientInfoUpdate patientInfo)
        {
            try
            {
                // Update works on the stored patient, which must exist (404) and not be read-only
                // (417 Expectation Failed) before the incoming fields are applied to it.
                var patient = TryGetPatient(patientInfo.Id);
                if (patient == null)
                {
                    throw this.HttpException(HttpStatusCode.NotFound, $"Patient with id {patientInfo.Id} was not found.");
                }

                if (patient.IsReadOnly())
                {
                    throw this.HttpException(HttpStatusCode.ExpectationFailed, $"Cannot modify a read only patient.");
                }

                var attendingDoctorId = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);
                var dataServicePatient = _patientDataService.Save(patientInfo.ToDataServiceDto(patient, attendingDoctorId));
                return _patientConverter.ToAppServiceDto(dataServicePatient, Request);
            }
            catch (FaultException<VelnoLin.Data.Services.Contracts.Base.ValidationResult> validationException)
            {
                // Unlike Create, validation faults here become 417 Expectation Failed with the
                // violations joined into one message.
                throw this.HttpException(HttpStatusCode.ExpectationFailed, validationException.Detail.Violations.Aggregate("Violations: ", (curr, next) => curr + ", " + next));
            }
        }

        private PatientDto TryGetPatient(Guid key)
        {
            return _patientDataService.GetByGuid(key);
        }

        /// <summary>
        /// Returns null when no doctor is given or both names are blank; since &amp;&amp; binds
        /// tighter than ||, a first name or a last name alone is enough to go on. Otherwise it
        /// looks users up by last name and takes the first whose first name matches exactly,
        /// case-sensitively. That user's key is returned only if it holds the doctor role; a
        /// matching user without the role is a bad request. With no match, a new user with the
        /// doctor role is saved and its key returned.
        /// </summary>
        private int? TryGetOrCreateAttendingDoctor(UserInfo attendingDoctor)
        {
            if (attendingDoctor == null || string.IsNullOrWhiteSpace(attendingDoctor.FirstName) && string.IsNullOrWhiteSpace(attendingDoctor.LastName))
            {
                return null;
            }

            var users = _userDataService.GetUsersByName(string.Empty, attendingDoctor.LastName, true);
            var user = users.FirstOrDefault(it => it.FirstName == attendingDoctor.FirstName);
            if (user != null)
            {
                // Role names are compared case-insensitively, so a role named DOCTOR counts as
                // Doctor.
                if (user.Roles.All(it => !RoleNames.Doctor.ToString().Equals(it.RoleName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw this.BadRequestException("AttendingDoctor.RoleName");
                }

                return user.Key;
            }
            var doctorRole = _roleDataService.GetUserRoleByName(RoleNames.Doctor.ToString());
            var newUser = new VelnoLin.Data.Dto.UserDto {Guid = Guid.NewGuid(), FirstName = attendingDoctor.FirstName, LastName = attendingDoctor.LastName, Roles = doctorRole.AsEnumerable().ToList()};
            return _userDataService.Save(newUser).Key;
        }

    }
}
