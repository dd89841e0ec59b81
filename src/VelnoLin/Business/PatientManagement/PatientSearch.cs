/*
 * Builds database queries for patient lookups and returns either paged patient models or hit
 * counts. A free-text search goes through CreateQueryList, which picks one of three query shapes:
 * a date matched against birth date or latest media date, a "last, first" pair, or an OR over
 * search fields. Each shape may be ANDed with an attending doctor id, and each gets ordering
 * entries. The detailed search instead reads the notifying search-text properties, which
 * GetSavedPatient fills from one stored patient, and ANDs them in BuildDetailedQuery.
 * DoSearchPatients runs either kind of query through the data service and turns the hits into
 * models through the patient manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using IQueryList = VelnoLin.Tools.Extensions.Query.Contracts.IQueryList;
using ILogger = VelnoLin.Tools.Extensions.Logging.Contracts.ILogger;
using ILoggerService = VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService;

namespace VelnoLin.Business.PatientManagement
{
    public class PatientSearch : IPatientSearch
    {
        #region private fields

        /// <summary>
        /// Fallback field list for CreateQueryList when the caller's list reports IsNullOrEmpty.
        /// The two id fields in it get a pattern that keeps leading spaces, while the name fields
        /// get a pattern trimmed at both ends.
        /// </summary>
        private static readonly List<string> _defaultSearchFields = new List<string> { "LastName", "FirstName", "ExternalPatientId", "InternalCardId" };

        private readonly IPatientManager _patientManager;

        private readonly IPatientDataService _patientDataService;

        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.PatientManagement;component/Resources/ModuleResourceDictionary.xaml");

        /// <summary>
        /// Taken by SearchMatchingPatients and GetSavedPatient, so calls to those two run one at a
        /// time on one instance. The detailed search and count methods do not take it.
        /// </summary>
        private readonly object _lock = new object();

        private ILogger? _logger;

        private string? _firstNameSearchText;

        private string? _lastNameSearchText;

        private string? _cardIdSearchText;

        private DateTime? _birthDateForSearch;

        private IUserModel? _attendingDoctorModelDetailedSearch;

        /// <summary>
        /// Captured once in the constructor and used by IsValidDate, so free text is recognized as
        /// a date only in the format of the culture that was current at construction.
        /// </summary>
        private DateTimeFormatInfo _dateTimeFormatInfo;

        #endregion

        #region events

        /// <summary>
        /// Starts with an empty delegate, so the property setters can raise it without first
        /// checking for subscribers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region ctor

        public PatientSearch(ILoggerService loggerService, IPatientManager patientManager, IPatientDataService patientDataService)
        {
            Assertion.NotNull(loggerService, () => loggerService);
            Assertion.NotNull(patientManager, () => patientManager);
            Assertion.NotNull(patientDataService, () => patientDataService);

            _patientManager = patientManager;
            _patientDataService = patientDataService;
            _dateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;

            if (_logger == null)
            {
                _logger = loggerService.GetLogger(GetType());
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// This setter, like the other notifying setters, raises PropertyChanged on every
        /// assignment, even when the value does not change.
        /// </summary>
        public string? FirstNameSearchText
        {
            get
            {
                return _firstNameSearchText;
            }

            set
            {
                _firstNameSearchText = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(FirstNameSearchText)));
            }
        }

        public string? LastNameSearchText
        {
            get
            {
                return _lastNameSearchText;
            }

            set
            {
                _lastNameSearchText = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(LastNameSearchText)));
            }
        }

        public string? CardIdSearchText
        {
            get
            {
                return _cardIdSearchText;
            }

            set
            {
                _cardIdSearchText = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(CardIdSearchText)));
            }
        }

        public DateTime? BirthDateForSearch
        {
            get
            {
                return _birthDateForSearch;
            }

            set
            {
                _birthDateForSearch = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(BirthDateForSearch)));
            }
        }

        public IUserModel? AttendingDoctorModelDetailedSearch
        {
            get
            {
                return _attendingDoctorModelDetailedSearch;
            }

            set
            {
                _attendingDoctorModelDetailedSearch = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(AttendingDoctorModelDetailedSearch)));
            }
        }

        /// <summary>
        /// GetSavedPatient sets this to false after it refills the search properties.
        /// </summary>
        public bool IsDetailedSearch { get; set; }

        public string? SearchText { get; set; }

        public string? TokenSearchText { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Builds the same query as SearchMatchingPatients with the default LastName sort and asks
        /// the data service only for the number of matches.
        /// </summary>
        public int GetAllPatientsCountForSearchQuery(IList<string> searchFields, string? searchPattern, int doctorId)
        {
            // When the built list is not a QueryList, no query is sent and the count is 0.
            if (CreateQueryList(searchPattern, searchFields, doctorId) is not QueryList queryList)
            {
                return 0;
            }

            // Adds a further LastName ordering entry after the entries that ProcessSorting already
            // placed on the list.
            queryList.AddOrderByEntry("LastName", QueryOrderType.Ascending);

            return _patientDataService.PostPatientQueryCount(queryList, false);
        }

        /// <summary>
        /// Rebuilds the query from the current property values on each call, so it counts the same
        /// set that SearchDetailedForPatients pages through.
        /// </summary>
        public int GetSearchDetailedCount()
        {
            var query = BuildDetailedQuery();
            return _patientDataService.PostPatientQueryCount(query, false);
        }

        /// <summary>
        /// Takes the page index before the page size, but hands them to the data service in the
        /// opposite order: size first, then index.
        /// </summary>
        private IList<IPatientModel> DoSearchPatients(int pageIndex, int pageSize, QueryList? query)
        {
            // The data service pages the matching records, as it counts them; the patient manager gives their models.
            // A record for which the patient manager finds no model is left out.
            return _patientDataService.SearchPatients(query, pageSize, pageIndex).Select(patient => _patientManager.TryGetPatient(patient.Guid, false)).Where(patient => patient != null).ToList();
        }

        /// <summary>
        /// When sortMemberPath is null or blank, CreateQueryList sorts by LastName ascending,
        /// whatever sortDirection is given.
        /// </summary>
        public IList<IPatientModel> SearchMatchingPatients(string searchText, int pageIndex, int pageSize, IList<string> searchFields, int doctorId, string? sortMemberPath = null, ListSortDirection? sortDirection = null)
        {
            lock (_lock)
            {
                // The "as" cast yields null for a list that is not a QueryList, and that null is
                // passed straight on to the data service.
                var queryList = CreateQueryList(searchText, searchFields, doctorId, sortMemberPath, sortDirection) as QueryList;
                return DoSearchPatients(pageIndex, pageSize, queryList);
            }
        }

        /// <summary>
        /// index and numberOfResults become the page index and page size of DoSearchPatients.
        /// </summary>
        public IList<IPatientModel> SearchDetailedForPatients(int index, int numberOfResults)
        {
            var queryList = BuildDetailedQuery();
            return DoSearchPatients(index, numberOfResults, queryList);
        }

        /// <summary>
        /// Returns a list with at most one patient and copies that patient's data into the
        /// detailed-search properties, so a following detailed search or count starts from it. When
        /// the guid finds no patient, the list is empty and the properties keep their earlier
        /// values.
        /// </summary>
        public IList<IPatientModel> GetSavedPatient(int key, Guid guid)
        {
            lock (_lock)
            {
                var patient = _patientManager.TryGetPatient(guid, false);
                var matchingPatients = new List<IPatientModel>();

                if (patient is not null)
                {
                    matchingPatients.Add(patient);
                    FirstNameSearchText = patient.FirstName;
                    LastNameSearchText = patient.LastName;

                    // The card id prefers the internal card id, then the external patient id, and
                    // otherwise becomes an empty string, which BuildDetailedQuery then skips.
                    if (!string.IsNullOrEmpty(patient.InternalCardId))
                    {
                        CardIdSearchText = patient.InternalCardId;
                    }
                    else if (!string.IsNullOrEmpty(patient.ExternalPatientId))
                    {
                        CardIdSearchText = patient.ExternalPatientId;
                    }
                    else
                    {
                        CardIdSearchText = string.Empty;
                    }

                    BirthDateForSearch = patient.BirthDate;
                    AttendingDoctorModelDetailedSearch = patient.AttendingDoctorModel;
                }

                IsDetailedSearch = false;
                return matchingPatients;
            }
        }

        /// <summary>
        /// Turns user input into a LIKE-style pattern: '?' becomes '_', '*' becomes '%', and a
        /// trailing '%' is ensured. Null or blank input becomes "%", which matches everything.
        /// Example: " Mü*ll?r " trims to "Mü*ll?r", then becomes "Mü%ll_r%". With trim false, only
        /// the end is trimmed, so "  12" becomes "  12%".
        /// </summary>
        public string NormalizeSearchStringForDatabase(string? searchText, bool trim = true)
        {
            if (string.IsNullOrWhiteSpace(searchText))
            {
                searchText = "%";
            }
            var sb = new StringBuilder(trim ? searchText.Trim() : searchText.TrimEnd());
            sb.Replace('?', '_');
            sb.Replace('*', '%');
            if (!sb.ToString().EndsWith("%"))
            {
                sb.Append("%");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a database pattern into a regex anchored only at the start, so it matches any
        /// text that begins with the pattern. Regex.Escape leaves '%' and '_' alone, so they can
        /// then become ".*" and "."; for example, "a.b_" becomes "^a\.b.".
        /// </summary>
        public string NormalizeSearchStringForTransientListSearch(string? searchText)
        {
            return "^" + Regex.Escape(searchText).Replace("%", ".*").Replace("_", ".");
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds the same query and paging as SearchMatchingPatients but does not take _lock.
        /// </summary>
        private IList<IPatientModel> GetMatchingPatientsFromDatabase(string? searchText, int pageIndex, int pageSize, string? sortPropertyName, ListSortDirection? sortDirection, IList<string> searchFields, int doctorId)
        {
            var queryList = CreateQueryList(searchText, searchFields, doctorId, sortPropertyName, sortDirection) as QueryList;
            return DoSearchPatients(pageIndex, pageSize, queryList);
        }

        private IQueryList CreateQueryList(
            string? searchText,
            IList<string> searchFields,
            int doctorId,
            string? sortPropertyName = "",
            ListSortDirection? sortDirection = null)
        {
            // A blank sort name forces LastName ascending and overrides any direction the caller
            // passed.
            if (sortPropertyName.IsNullOrWhiteSpace())
            {
                sortDirection = ListSortDirection.Ascending;
                sortPropertyName = "LastName";
            }

            if (sortDirection == null)
            {
                sortDirection = ListSortDirection.Ascending;
            }

            IQueryList queryList;
            // Text that parses as a date, after trimming '%' at both ends and trailing dots, takes
            // the date branch. For example, in a culture using day.month.year, "%12.05.1980."
            // still parses as a date.
            var validBirthDateOrLatestMediaDate = IsValidDate(searchText);
            if (validBirthDateOrLatestMediaDate != null)
            {
                var queryListSwitchCase = new OrQueryList();
                var validDate = validBirthDateOrLatestMediaDate.Value;
                var sidexisMinSupportedDate = validDate.EnsureSidexisMinDataTime();
                queryListSwitchCase.AddQueryEntry("BirthDate", sidexisMinSupportedDate);
                queryListSwitchCase.AddQueryEntry("LatestMediaDate", sidexisMinSupportedDate);
                queryList = queryListSwitchCase;
                if (doctorId > 0) queryList = AddDoctorQuery(doctorId, queryListSwitchCase);

                ProcessSorting(sortPropertyName, sortDirection, queryList as QueryList);
                return queryList;
            }

            // A comma splits the input into last name and first name. For example, "Smith, Jo"
            // normalizes to "Smith, Jo%" and splits into "Smith" and " Jo%", which gives LastName
            // "Smith%" and FirstName "Jo%%". Input with two or more commas yields more than two
            // parts and falls through to the field search below.
            if (searchText?.Contains(",") == true)
            {
                var queryListSwitchCase = new AndQueryList();
                var subSearchText = NormalizeSearchStringForDatabase(searchText).Split(',');
                if (subSearchText.Count() == 2)
                {
                    queryListSwitchCase.AddQueryEntry("LastName", subSearchText[0].TrimStart(' ') + "%");
                    queryListSwitchCase.AddQueryEntry("FirstName", subSearchText[1].TrimStart(' ') + "%");
                    queryList = queryListSwitchCase;
                    if (doctorId > 0) queryList = AddDoctorQuery(doctorId, queryListSwitchCase);

                    ProcessSorting(sortPropertyName, sortDirection, queryList as QueryList);
                    return queryList;
                }
            }

            // Fallback case: any listed field may match, and all fields share one pattern except
            // the id fields. For example, " 0042" gives "0042%" for the name fields and " 0042%"
            // for the id fields.
            var orQueryList = new OrQueryList();
            var unescapedSearchText = NormalizeSearchStringForDatabase(searchText);
            var escapedSearchText = NormalizeSearchStringForDatabase(searchText, false);
            if(searchFields.IsNullOrEmpty())
            {
                searchFields = _defaultSearchFields;
            }
            foreach (var field in searchFields)
            {
                if (field == "ExternalPatientId" || field == "InternalCardId")
                {
                    orQueryList.AddQueryEntry(field, escapedSearchText);
                }
                else orQueryList.AddQueryEntry(field, unescapedSearchText);
            }

            queryList = orQueryList;
            // The doctor filter is added only for a positive doctor id, so 0 or a negative id
            // searches across all doctors.
            if (doctorId > 0) queryList = AddDoctorQuery(doctorId, orQueryList);

            ProcessSorting(sortPropertyName, sortDirection, queryList as QueryList);
            return queryList;
        }

        private IQueryList AddDoctorQuery(int doctorId, IQueryList query)
        {
            // Ids below 1 return the query unchanged, which matches the doctorId > 0 checks at the
            // call sites.
            if (doctorId < 1) return query;

            // The list is wrapped so the doctor id is ANDed with the whole original query.
            var andQueryList = new AndQueryList();
            andQueryList.AddQueryEntry("AttendingDoctorId", doctorId);
            andQueryList.AddSubQueryList(query);
            return andQueryList;
        }

        /// <summary>
        /// Returns the parsed date itself, or null. Null input fails TryParse and so also returns
        /// null. A time of day given in the text is kept in the returned value.
        /// </summary>
        private DateTime? IsValidDate(string? dateString)
        {
            if (DateTime.TryParse(
                    dateString?.Trim('%').TrimEnd('.'),
                    _dateTimeFormatInfo,
                    DateTimeStyles.None,
                    out var date))
            {
                return date;
            }

            return null;
        }

        /// <summary>
        /// A named sort applies its direction to the primary field and to every tie-breaker, so
        /// descending reverses them all. A name that AddOrderByElements does not know adds no
        /// ordering at all.
        /// </summary>
        private static void ProcessSorting(string? sortPropertyName, ListSortDirection? sortDirection, QueryList? queryList)
        {
            if (!string.IsNullOrWhiteSpace(sortPropertyName))
            {
                // A null direction maps to QueryOrderType.None; CreateQueryList always supplies a
                // direction by this point.
                var sortOrderType = sortDirection switch
                {
                    ListSortDirection.Ascending => QueryOrderType.Ascending,
                    ListSortDirection.Descending => QueryOrderType.Descending,
                    _ => QueryOrderType.None
                };

                AddOrderByElements(queryList, sortPropertyName, sortOrderType, sortOrderType);
            }
            else
            {
                AddOrderByElements(queryList, "LastName", QueryOrderType.Ascending, QueryOrderType.Ascending);
            }
        }

        /// <summary>
        /// Builds one space-separated line of the patient's names, dates and ids. Dots in short
        /// dates become spaces, so "03.04.1985" appears as "03 04 1985", and the result ends with a
        /// trailing space.
        /// </summary>
        private string GetPatientInfo(IPatientModel patient)
        {
            var sb = new StringBuilder();

            sb.Append(patient.FirstName ?? string.Empty);
            sb.Append(" ");
            sb.Append(patient.LastName ?? string.Empty);
            sb.Append(" ");

            if (patient.BirthDate.HasValue)
            {
                sb.Append(patient.BirthDate.Value.ToShortDateString().Replace(".", " "));
                sb.Append(" ");
            }

            sb.Append(patient.InternalCardId ?? string.Empty);
            sb.Append(" ");
            sb.Append(patient.ExternalPatientId ?? string.Empty);
            sb.Append(" ");

            if (patient.LatestMediaDate.HasValue)
            {
                sb.Append(patient.LatestMediaDate.Value.ToShortDateString().Replace(".", " "));
                sb.Append(" ");
            }

            return sb.ToString();
        }

        private bool CanDoDetailedSearchCommand()
        {
            return true;
        }

        private bool CanDoResetCommand()
        {
            return true;
        }

        /// <summary>
        /// Each non-empty property adds one AND condition. The card id is matched against either id
        /// field through a nested OR list. With no property set, the AND list carries only its
        /// ordering entries.
        /// </summary>
        private QueryList BuildDetailedQuery()
        {
            var queryListOrSubQuery = new OrQueryList();
            var andQueryList = new AndQueryList();
            if (!string.IsNullOrEmpty(FirstNameSearchText))
            {
                var firstNameSearchText = NormalizeSearchStringForDatabase(FirstNameSearchText);
                andQueryList.AddQueryEntry("FirstName", firstNameSearchText);
            }

            if (!string.IsNullOrEmpty(LastNameSearchText))
            {
                var lastNameSearchText = NormalizeSearchStringForDatabase(LastNameSearchText);
                andQueryList.AddQueryEntry("LastName", lastNameSearchText);
            }

            if (!string.IsNullOrEmpty(CardIdSearchText))
            {
                var cleanCardId = NormalizeSearchStringForDatabase(CardIdSearchText);
                var escapedCardId = NormalizeSearchStringForDatabase(CardIdSearchText);
                queryListOrSubQuery.AddQueryEntry("ExternalPatientId", cleanCardId);
                queryListOrSubQuery.AddQueryEntry("InternalCardId", escapedCardId);
                andQueryList.AddSubQueryList(queryListOrSubQuery);
            }

            // A doctor key of 0 or less adds no doctor filter.
            if (AttendingDoctorModelDetailedSearch is not null && AttendingDoctorModelDetailedSearch.Key > 0)
            {
                andQueryList.AddQueryEntry("AttendingDoctorId", AttendingDoctorModelDetailedSearch.Key);
            }

            // The comparison uses short date strings, so a birth date on the same calendar day as
            // DateTime.MinValue or DateTime.MaxValue is left out whatever its time part. Otherwise
            // the full value, including any time, is added.
            if (BirthDateForSearch is not null && BirthDateForSearch.Value.ToShortDateString() != DateTime.MaxValue.ToShortDateString() &&
                BirthDateForSearch.Value.ToShortDateString() != DateTime.MinValue.ToShortDateString())
            {
                andQueryList.AddQueryEntry("BirthDate", BirthDateForSearch);
            }

            AddOrderByElements(andQueryList, "LastName", QueryOrderType.Ascending, QueryOrderType.Ascending);
            return andQueryList;
        }

        /// <summary>
        /// Orders by the primary field in orderDirectionPrimary, then by the remaining name and
        /// date fields in orderDirectionOther as tie-breakers. A field name not listed in the
        /// switch adds no entries.
        /// </summary>
        static void AddOrderByElements(IQueryList query, string primarySortField, QueryOrderType orderDirectionPrimary, QueryOrderType orderDirectionOther)
        {
            switch (primarySortField)
            {
                case "LastName":
                    query.AddOrderByEntry("LastName", orderDirectionPrimary);
                    query.AddOrderByEntry("FirstName", orderDirectionOther);
                    query.AddOrderByEntry("BirthDate", orderDirectionOther);
                    query.AddOrderByEntry("LatestMediaDate", orderDirectionOther);
                    break;
                case "FirstName":
                    query.AddOrderByEntry("FirstName", orderDirectionPrimary);
                    query.AddOrderByEntry("LastName", orderDirectionOther);
                    query.AddOrderByEntry("BirthDate", orderDirectionOther);
                    query.AddOrderByEntry("LatestMediaDate", orderDirectionOther);
                    break;
                case "BirthDate":
                    query.AddOrderByEntry("BirthDate", orderDirectionPrimary);
                    query.AddOrderByEntry("LastName", orderDirectionOther);
                    query.AddOrderByEntry("FirstName", orderDirectionOther);
                    query.AddOrderByEntry("LatestMediaDate", orderDirectionOther);
                    break;
                case "LatestMediaDate":
                    query.AddOrderByEntry("LatestMediaDate", orderDirectionPrimary);
                    query.AddOrderByEntry("LastName", orderDirectionOther);
                    query.AddOrderByEntry("FirstName", orderDirectionOther);
                    query.AddOrderByEntry("BirthDate", orderDirectionOther);
                    break;
                // DisplayId orders by both id fields in the primary direction and sets IsCoalesce
                // on the query's order direction. It adds no name or date tie-breakers.
                case "DisplayId":
                    query.AddOrderByEntry("ExternalPatientId", orderDirectionPrimary);
                    query.AddOrderByEntry("InternalCardId", orderDirectionPrimary);
                    query.QueryOrderDirection.IsCoalesce = true;
                    break;
            }
        }

        #endregion
    }
}
