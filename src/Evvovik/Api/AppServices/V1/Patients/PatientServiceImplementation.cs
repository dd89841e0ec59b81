/*
 * Serves the patient REST endpoints: reading one patient by GUID, paged searching with optional
 * filters and ordering, creating and updating. Every response converts patient records using the
 * full user list and a per-patient media list URL built from the request's base address. Create
 * and update first resolve the attending doctor by name, either reusing a user who holds the
 * doctor role or saving a new doctor user. They also turn validation faults into HTTP error
 * responses, and updates are refused for read-only patients.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServicesTools.Framework;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Evvovik.Api.AppServices.V1.Patients
{
    [RoutePrefix("patient")]
    public class PatientServiceImplementation : ApiController
    {
        private readonly IPatientDataService _patientDataService;
        private readonly IUserDataService _userDataService;
        private readonly IRoleDataService _roleDataService;
        private readonly IWebApiAddressResolver _addressResolver;

        public PatientServiceImplementation(IPatientDataService patientDataService,
            IUserDataService userDataService, IRoleDataService roleDataService, IWebApiAddressResolver addressResolver)
        {
            _patientDataService = patientDataService;
            _userDataService = userDataService;
            _roleDataService = roleDataService;
            _addressResolver = addressResolver;
        }

        [HttpGet]
        [Route("")]
        [ActionName("Patient")]
        public PatientInfo Get([FromUri] string id)
        {
            // The id text is converted to a GUID and its Value is passed on; GetPatient turns an
            // unknown key into a not-found response before any user lookup.
            var key = id.ToGuid("id");
            var patient = GetPatient(key.Value);
            var allDoctors = _userDataService.GetAll(0, 0);

            return patient.ToAppServiceDto(allDoctors, GetMediaListUrl(patient));
        }

        [HttpGet]
        [Route("list")]
        [ActionName("PatientList")]
        public object List([FromUri] String pageSize, [FromUri] String pageIndex,
            [FromUri] String firstName = null, [FromUri] String lastName = null, [FromUri] String dateOfBirth = null,
            [FromUri] String dateOfLastMedia = null, [FromUri] String cardId = null, [FromUri] String orderBy = null,
            [FromUri] String orderDirection = null, [FromUri] String searchMode = null, [FromUri] Boolean includePatientCount = false)
        {
            // The parameters are parsed in one LINQ query chain, and the anonymous object holding
            // every parsed value is read through transformed.Value below. Page size and index must
            // be non-negative integers, orderBy maps public names to column names with null
            // mapping to null, and orderDirection and searchMode default to asc and lax.
            var transformed = 
                from pageSizeValue in pageSize.ToInt("pageSize").InRange(0, Int32.MaxValue)
                from pageIndexValue in pageIndex.ToInt("pageIndex").InRange(0, Int32.MaxValue)
                from firstNameValue in firstName.ToSearchString("firstName")
                from lastNameValue in lastName.ToSearchString("lastName")
                from dateOfBirthValue in dateOfBirth.ToDateOptional("dateOfBirth")
                from dateOfLastMediaValue in dateOfLastMedia.ToDateOptional("dateOfLastMedia")
                from orderByValue in orderBy.ToMappedValues("orderBy", 
                    new Tuple<String, String>(null, null),
                    new Tuple<String, String>("firstName", "FirstName"),
                    new Tuple<String, String>("lastName", "LastName"),
                    new Tuple<String, String>("dateOfBirth","BirthDate"),
                    new Tuple<String, String>("cardId","CardID"), 
                    new Tuple<String, String>("dateOfLastMedia","LatestMediaDate"))
                from orderDirectionValue in orderDirection.ToEnum("orderDirection", SearchOrder.asc)
                from searchModeValue in searchMode.ToEnum("searchMode", SearchMode.lax)
                select new { pageSizeValue, pageIndexValue, firstNameValue, lastNameValue, dateOfBirthValue, dateOfLastMediaValue, orderByValue, orderDirectionValue, searchModeValue };
            
            // The user list is loaded once here and shared by the mapping of every patient in the
            // page.
            var allDoctors = _userDataService.GetAll(0, 0);
            QueryList query;
            QueryOperator queryOperator;
            string wildcard;
            // Lax mode joins filters with OR and matches names by Like with surrounding percent
            // signs, so firstName "Ann" becomes "%Ann%". Strict mode joins filters with AND and
            // needs exact equality with no wildcard.
            if (transformed.Value.searchModeValue == SearchMode.lax)
            {
                query = new OrQueryList();
                queryOperator = QueryOperator.Like;
                wildcard = "%";
            }
            else
            {
                query = new AndQueryList();
                queryOperator = QueryOperator.Eq;
                wildcard = "";
            }

            if (!String.IsNullOrWhiteSpace(transformed.Value.firstNameValue))
            {
                query.AddQueryEntry("FirstName", wildcard + transformed.Value.firstNameValue + wildcard, queryOperator);
            }
            if (!String.IsNullOrWhiteSpace(transformed.Value.lastNameValue))
            {
                query.AddQueryEntry("LastName", wildcard + transformed.Value.lastNameValue + wildcard, queryOperator);
            }
            if (transformed.Value.dateOfBirthValue.HasValue)
            {
                query.AddQueryEntry("BirthDate", transformed.Value.dateOfBirthValue.Value, QueryOperator.Eq);
            }
            if (transformed.Value.dateOfLastMediaValue.HasValue)
            {
                query.AddQueryEntry("LatestMediaDate", transformed.Value.dateOfLastMediaValue.Value, QueryOperator.Eq);
            }
            // This check runs before the card subquery is added, so a request filtering only by
            // card id gets an AND list holding just that subquery.
            if (query.QueryElements.Count == 0)
            {
                query = new AndQueryList(); //do not use a OrQueryList if there are no queryentries, as that would always return all datasets if there are no entries.
            }

            // The card id is matched whether it is internal or external; the subquery is
            // joined to the name and date filters by the outer list's own AND/OR, so in lax mode a
            // card match alone is enough.
            if (!String.IsNullOrWhiteSpace(cardId))
            {
                var subQuery = new OrQueryList();
                // The raw cardId parameter is used here rather than a parsed value, with the
                // mode's wildcard and operator.
                subQuery.AddQueryEntry("CardId", wildcard + cardId + wildcard, queryOperator);
                query.AddSubQueryList(subQuery);
            }

            if (!String.IsNullOrWhiteSpace(transformed.Value.orderByValue))
            {
                var direction = transformed.Value.orderDirectionValue == SearchOrder.desc ? QueryOrderType.Descending : QueryOrderType.Ascending;
                if (transformed.Value.orderByValue == "CardID")
                {
                    // Internal and external card ids are stored in the one card id column.
                    query.AddOrderByEntry("CardId", direction);
                }
                else
                {
                    query.AddOrderByEntry(transformed.Value.orderByValue, direction);
                }
            }

            // The same query object serves the page search and, when requested, the count; the
            // count call receives no page size or index.
            var result = _patientDataService.SearchPatients(query, transformed.Value.pageSizeValue, transformed.Value.pageIndexValue).Select(it => it.ToAppServiceDto(allDoctors, GetMediaListUrl(it))).ToArray();
            // The response shape depends on includePatientCount: a PatientList wrapper with the
            // overall count, or otherwise the bare array of patients.
            if (includePatientCount)
            {
                return new PatientList { OverallCount = _patientDataService.PostPatientQueryCount(query), Patients = result };
            }
            return result;
        }

        [HttpPut]
        [Route("")]
        [ActionName("CreatePatient")]
        public PatientInfo Create(PatientInfoCreate patientInfo)
        {
            try
            {
                // The attending doctor is resolved, and may be saved as a new user, before the
                // patient is saved so that its key can go on the patient DTO.
                var attendingDoctor = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);
                var patient = _patientDataService.Save(patientInfo.ToDataServiceDto(attendingDoctor));
                var allDoctors = _userDataService.GetAll(0, 0);

                return patient.ToAppServiceDto(allDoctors, GetMediaListUrl(patient));
            }
            catch (System.ServiceModel.FaultException<ValidationResult> faultException)
            {
                // Validation faults from the data service are rethrown as an HTTP response built
                // from the fault's ValidationResult; other exceptions pass through unchanged.
                throw this.CreateResponseException(faultException.Detail);
            }
        }

        [HttpPost]
        [Route("")]
        [ActionName("UpdatePatient")]
        public PatientInfo Update(PatientInfoUpdate patientInfo)
        {
            try
            {
                // The not-found and read-only checks run before the doctor is resolved, so a
                // refused update creates no doctor user. The forbidden exception is not a
                // validation fault, so the catch below lets it through.
                var orginalPatient = GetPatient(patientInfo.Id);
                if (orginalPatient.IsReadOnly())
                {
                    throw this.ForbiddenException("Cannot modify a read only patient.");
                }
                var attendingDoctor = TryGetOrCreateAttendingDoctor(patientInfo.AttendingDoctor);
                // The update is merged onto the stored patient record, and the media URL is built
                // from that original record's GUID.
                var updatedPatient = patientInfo.ToDataServiceDto(orginalPatient, attendingDoctor);
                var patient = _patientDataService.Save(updatedPatient);
                var allDoctors = _userDataService.GetAll(0, 0);

                return patient.ToAppServiceDto(allDoctors, GetMediaListUrl(orginalPatient));
            }
            catch (System.ServiceModel.FaultException<ValidationResult> faultException)
            {
                throw this.CreateResponseException(faultException.Detail);
            }
        }

        /// <summary>
        /// Shared lookup for Get and Update; a missing patient becomes a not-found response
        /// carrying the key text.
        /// </summary>
        private PatientDto GetPatient(Guid key)
        {
            var patient = _patientDataService.GetByGuid(key);
            if (patient == null)
            {
                throw this.NotFoundException(key.ToString());
            }
            return patient;
        }

        /// <summary>
        /// The URL is the resolved base address of the current request, plus
        /// "/media/list?patient=", plus the GUID in "D" format (hyphenated 8-4-4-4-12 hex digits).
        /// </summary>
        private String GetMediaListUrl(PatientDto patientDto)
        {
            return string.Format("{0}/media/list?patient={1}", _addressResolver.GetBaseAddress(Request),
                patientDto.Guid.ToString("D"));
        }

        private int? TryGetOrCreateAttendingDoctor(UserInfo attendingDoctor)
        {
            // Because && binds tighter than ||, null is returned when the doctor is missing or
            // when both names are blank; a single name alone continues to the lookup.
            if (attendingDoctor == null || String.IsNullOrWhiteSpace(attendingDoctor.FirstName) && String.IsNullOrWhiteSpace(attendingDoctor.LastName))
            {
                return null;
            }

            //if we find an attending doctor with the given name, we infer it's properties like role from that.. otherwise we create a new attending doctor, since we do not allow GUIDs as attending doctor
            var doctor = _userDataService.GetUsersByName(String.Empty, attendingDoctor.LastName).FirstOrDefault(it => it.FirstName == attendingDoctor.FirstName);
            // Users are fetched by last name with an empty first-name argument, and the first
            // whose FirstName equals the given one exactly, case included, is chosen. A user with
            // no roles at all also fails the role test below, since All is true on an empty list.
            if (doctor != null)
            {
                //even if the given name is an existing one, we still need to verify that the doctor is correct, therefore we check whether the user has the doctor role assigned:
                if (doctor.Roles.All(it => !RoleNames.Doctor.ToString().Equals(it.RoleName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw this.BadRequestException("AttendingDoctor.RoleName");
                }
                return doctor.Key;
            }

            //no doctor found with the given name - so let's create one:
            var attendingDoctorRole = _roleDataService.GetUserRoleByName(RoleNames.Doctor.ToString());

            // A new doctor gets a fresh GUID, the given names and a role list made from the doctor
            // role looked up above; the key comes from the record returned by Save.
            var createDoctor = new UserDto
            {
                Guid = Guid.NewGuid(),
                FirstName = attendingDoctor.FirstName,
                LastName = attendingDoctor.LastName,
                Roles = attendingDoctorRole.AsEnumerable().ToList()
            };

            var createdDoctor = _userDataService.Save(createDoctor);

            return createdDoctor.Key;
        }
    }
}
