/*
 * Turns a patient-list search box entry and a sort choice into query objects, and applies those
 * queries to patient sequences held in memory. BuildFilterInfo classifies the raw text as a "last,
 * first" name filter, a date filter or plain text. BuildQuery then turns that filter into AND and
 * OR entries with LIKE patterns from EncodeQueryString, and adds a full chain of sort keys.
 * ApplyQuery, IsQueryMatching and Compare hand such queries to QueryEvaluator with the locale's
 * database compare settings and the shared property table. The Guid helpers find, replace or drop
 * a patient by identity rather than by reference.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    internal static class PatientListDataProviderUtilities
    {
        /// <summary>
        /// The user types '?' and '*' as wildcards. EncodeQueryString maps them to the SQL
        /// characters '_' and '%' declared beside them.
        /// </summary>
        internal const char SQL_SINGLE_CHARACTER_WILD_CARD = '_';

        internal const char DEFAULT_ARBITRARY_CHARACTER_WILD_CARD = '*';
        internal const char SQL_ARBITRARY_CHARACTER_WILD_CARD = '%';

        internal const char DEFAULT_SINGLE_CHARACTER_WILD_CARD = '?';

        /// <summary>
        /// Passed unchanged to every QueryEvaluator call here, so filtering, matching and sorting
        /// all resolve property names through the same table.
        /// </summary>
        private static readonly QueryEvaluator.PropertyTable<IPatientModel> QUERY_PROP_TABLE;

        /// <summary>
        /// Deferred: runs only when the result is enumerated. Every item whose Guid equals
        /// newPatient's is swapped, duplicates included, and null items stay in place.
        /// </summary>
        public static ParallelQuery<IPatientModel> Replace(this ParallelQuery<IPatientModel> source, IPatientModel newPatient)
        {
            return source.Select(patient => IsGuidMatching(patient, newPatient) ? newPatient : patient);
        }

        /// <summary>
        /// Drops every item with the same Guid as patient, not only the same instance.
        /// </summary>
        public static ParallelQuery<IPatientModel> Remove(this ParallelQuery<IPatientModel> source, IPatientModel patient)
        {
            return source.Where(item => !IsGuidMatching(item, patient));
        }

        public static int IndexOf(this IEnumerable<IPatientModel> source, IPatientModel patient)
        {
            return IndexOf(source, patient.Guid);
        }

        /// <summary>
        /// Returns the zero-based position of the first item with this Guid, or -1 when none
        /// matches or source is null. Null items never match.
        /// </summary>
        public static int IndexOf(this IEnumerable<IPatientModel> source, Guid patientGuid)
        {
            var currentIndex = 0;

            if (source != null)
            {
                foreach (var item in source)
                {
                    if (IsGuidMatching(item, patientGuid)) return currentIndex;

                    currentIndex++;
                }
            }

            return -1;
        }

        /// <summary>
        /// ApplyQuery, Compare and IsQueryMatching all pass the same DatabaseCompareInfo and
        /// DatabaseCompareOptions, so filtering, single-item matching and ordering treat text the
        /// same way.
        /// </summary>
        public static ParallelQuery<IPatientModel> ApplyQuery(this ParallelQuery<IPatientModel> source, IQueryList query, LocaleInfo localeInfo)
        {
            return QueryEvaluator.ApplyQuery(source, query, localeInfo.DatabaseCompareInfo, localeInfo.DatabaseCompareOptions, QUERY_PROP_TABLE);
        }

        public static int Compare(IPatientModel patientA, IPatientModel patientB, OrderBy order, LocaleInfo localeInfo)
        {
            return QueryEvaluator.Compare(patientA, patientB, order, localeInfo.DatabaseCompareInfo, localeInfo.DatabaseCompareOptions, QUERY_PROP_TABLE);
        }

        public static bool IsGuidMatching(IPatientModel patient, Guid guid)
        {
            // A null patient gives false rather than throwing.
            return patient?.Guid.Equals(guid) ?? false;
        }

        public static bool IsGuidMatching(IPatientModel patient1, IPatientModel patient2)
        {
            // The reference check comes first, so two nulls count as a match and only a single
            // null falls through to false.
            if (patient1 == patient2) return true;
            if (patient1 == null) return false;
            if (patient2 == null) return false;

            return patient1.Guid.Equals(patient2.Guid);
        }

        public static FilterInfo BuildFilterInfo(string searchText, IUserModel attendingDoctor, bool? deleteFlag, LocaleInfo localeInfo)
        {
            var doctorConstraint = attendingDoctor != null ? new DoctorFilterConstraint(attendingDoctor) : null;

            // The name form is tried first. Text with exactly one comma never reaches the date
            // parser, even if it could be read as a date.
            if (TryParseFullNameFilter(searchText, out string firstNameFilter, out string lastNameFilter))
                return new FullNameFilterInfo(firstNameFilter, lastNameFilter, searchText, doctorConstraint, deleteFlag);
            if (TryParseDateFilter(searchText, localeInfo, out DateTime date))
                return new DateFilterInfo(date, searchText, doctorConstraint, deleteFlag);
            
            return new FilterInfo(searchText, doctorConstraint, deleteFlag);
        }

        /// <summary>
        /// Example: "Sm?th_*" becomes "Sm?th[_]*" after escaping, then "Sm_th[_]%" after
        /// translation. It already ends in '%', so nothing is appended.
        /// </summary>
        private static string EncodeQueryString(object text, bool ensureTrailingWildcard, bool ensureLeadingWildcard)
        {
            var builder = new StringBuilder((string) text);
            
            // '[' must be escaped before the other two characters. Otherwise the brackets added
            // for '_' and '%' would be escaped again.
            builder.Replace("[", "[[]");
            // Literal '_' and '%' in the text are escaped before '?' and '*' are translated. This
            // keeps the translated wildcards active and makes the user's own '_' and '%' match
            // literally.
            builder.Replace(SQL_SINGLE_CHARACTER_WILD_CARD.ToString(), string.Format("[{0}]", SQL_SINGLE_CHARACTER_WILD_CARD));
            builder.Replace(SQL_ARBITRARY_CHARACTER_WILD_CARD.ToString(), string.Format("[{0}]", SQL_ARBITRARY_CHARACTER_WILD_CARD));

            builder.Replace(DEFAULT_SINGLE_CHARACTER_WILD_CARD, SQL_SINGLE_CHARACTER_WILD_CARD);
            builder.Replace(DEFAULT_ARBITRARY_CHARACTER_WILD_CARD, SQL_ARBITRARY_CHARACTER_WILD_CARD);

            // An empty string gets a lone "%". If both flags are set, the leading check then finds
            // '%' at index 0 and adds no second one.
            if ((ensureTrailingWildcard) && ((builder.Length == 0) || (builder[builder.Length - 1] != SQL_ARBITRARY_CHARACTER_WILD_CARD)))
                builder.Append(SQL_ARBITRARY_CHARACTER_WILD_CARD);

            if ((ensureLeadingWildcard) && ((builder.Length == 0) || (builder[0] != SQL_ARBITRARY_CHARACTER_WILD_CARD)))
                builder.Insert(0, SQL_ARBITRARY_CHARACTER_WILD_CARD);

            return builder.ToString();
        }

        public static bool IsQueryMatching(this IPatientModel patient, IQueryList query, LocaleInfo localeInfo)
        {
            return QueryEvaluator.IsMatch(patient, query, localeInfo.DatabaseCompareInfo, localeInfo.DatabaseCompareOptions, QUERY_PROP_TABLE);
        }

        private static bool TryParseDateFilter(object filter, object localeInfo, out DateTime date)
        {
            // Trailing '.' and '/' are cut off so partly typed input such as "12.03." is tried as
            // "12.03". Parsing uses the local culture's date format, and null text gives false.
            return DateTime.TryParse((filter as string)?.TrimEnd(new char[] {'.', '/'}), ((LocaleInfo)localeInfo).LocalCulture.DateTimeFormat, DateTimeStyles.None, out date);
        }

        private static bool TryParseFullNameFilter(object filter, out string firstNameFilter, out string lastNameFilter)
        {
            string[] parts = (filter as string)?.Split(',');

            // Only exactly two parts count. "Smith, J" gives last name "Smith" and first name "J",
            // while "a,b,c" or text with no comma is rejected.
            if (parts?.Length == 2)
            {
                lastNameFilter = parts[0].Trim();
                firstNameFilter = parts[1].Trim();
            
                return true;
            }
            else
            {
                lastNameFilter = null;
                firstNameFilter = null;
            
                return false;
            }
        }

        /// <summary>
        /// Gives a one-character or year key for the chosen column. A null patient, a null value or
        /// an unknown column gives null.
        /// </summary>
        public static string GetShortLetter(IPatientModel patient, string column, LocaleInfo localeInfo)
        {
            switch (column)
            {
                case "FirstName":
                    if (patient == null) return null;
                    // An empty name is not null, so FirstOrDefault yields '\0' and the result is a
                    // string holding that character.
                    return patient.FirstName?.FirstOrDefault().ToString();
                case "LastName":
                    if (patient == null) return null;
                    var lastNameinitials = patient.LastName?.FirstOrDefault().ToString();
                    if (lastNameinitials == null)
                        return null;
                    else
                        return lastNameinitials;
                case "CardId":
                    if (patient == null) return null;
                    return patient.CardId?.FirstOrDefault().ToString();
                case "BirthDate":
                    if(patient == null) return null;
                    if (!(patient.BirthDate is DateTime birthDate)) return null;
                    // Dates give their four-digit year in the database date format, not an
                    // initial.
                    return birthDate.ToString("yyyy", localeInfo.DatabaseDateTimeFormat);
                case "LatestMediaDate":
                    if (patient == null) return null;
                    if (!(patient.LatestMediaDate is DateTime latestMediaDate)) return null;
                    return latestMediaDate.ToString("yyyy", localeInfo.DatabaseDateTimeFormat);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Covers the whole calendar day of timestamp, from midnight to 23:59:59.999, whatever its
        /// time of day.
        /// </summary>
        internal static ICollection<object> BuildDayRange(DateTime timestamp)
        {
            return new object[]
            {
                new DateTime(timestamp.Year, timestamp.Month, timestamp.Day, 0,  0,  0,  0),
                new DateTime(timestamp.Year, timestamp.Month, timestamp.Day, 23, 59, 59, 999)
            };
        }

        public static QueryList BuildQuery(FilterInfo filterInfo, SortInfo sortInfo)
        {
            string searchText = null;
            DateFilterInfo dateFilterInfo = filterInfo as DateFilterInfo;
            FullNameFilterInfo fullNameFilterInfo = filterInfo as FullNameFilterInfo;

            // Doctor, deleted-flag and name entries must all hold, so they go in the AND list.
            // Date and plain-text entries are alternatives, so they go in the OR list.
            QueryList andQueryList = new AndQueryList();
            QueryList orQueryList = new OrQueryList();
            QueryList query;
            var attendingDoctorQuery = filterInfo?.AttendingDoctor?.Key;

            // Check whether the AttendingDoctor id is used in the query or not
            if (attendingDoctorQuery != null)
                andQueryList.AddQueryEntry("AttendingDoctorId", attendingDoctorQuery, QueryOperator.Eq);

            // Check whether to query the deleted patient or not
            if (filterInfo != null)
            {
                var deletedFlag = filterInfo.DeletedFlag;
                
                if (deletedFlag != null)
                {
                    andQueryList.AddQueryEntry("IsDeleted", filterInfo.DeletedFlag, QueryOperator.Eq);
                }
            }

            // Filter by
            if (filterInfo != null)
            {
                // The date filter matches an exact birth date, or any media timestamp within that
                // day, since media dates carry a time of day.
                if (dateFilterInfo != null)
                {
                    orQueryList.AddQueryEntry("BirthDate", dateFilterInfo.Date, QueryOperator.Eq);
                    orQueryList.AddQueryEntry("LatestMediaDate", BuildDayRange(dateFilterInfo.Date), QueryOperator.Between);
                }
                else if (fullNameFilterInfo != null)
                {
                    // Both name parts get a trailing '%', so "Smith, J" matches last names
                    // starting with "Smith" and first names starting with "J".
                    andQueryList.AddQueryEntry("LastName", EncodeQueryString(fullNameFilterInfo.LastName, true, false), QueryOperator.Like);
                    andQueryList.AddQueryEntry("FirstName", EncodeQueryString(fullNameFilterInfo.FirstName, true, false), QueryOperator.Like);
                }
                else
                {
                    // Fetching the search text
                    searchText = EncodeQueryString(filterInfo.SearchText, true, false);

                    orQueryList.AddQueryEntry("LastName", searchText, QueryOperator.Like);
                    orQueryList.AddQueryEntry("FirstName", searchText, QueryOperator.Like);
                    orQueryList.AddQueryEntry("CardId", searchText, QueryOperator.Like);
                }
            }

            // The "OrQueryList" is nested into the "AndQueryList" when both hold entries.
            var hasOrEntries = orQueryList.QueryElements.Any();
            var hasAndEntries = andQueryList.QueryElements.Any();

            // A filter that adds nothing falls through to an empty QueryList.
            if (hasAndEntries && hasOrEntries)
            {
                query = andQueryList;
                query.AddSubQueryList(orQueryList);
            }
            else if (hasAndEntries)
                query = andQueryList;
            else if (hasOrEntries)
                query = orQueryList;
            else
                query = new QueryList();

            // Without sortInfo the query carries no order entries.
            if (sortInfo == null)
                return query;

            // Sort by the chosen column first, then by the remaining columns
            var orderType = sortInfo.Direction == ListSortDirection.Ascending ? QueryOrderType.Ascending : QueryOrderType.Descending;

            // Each case lists every sortable column once, with the chosen one first, and ends with
            // Guid. Rows equal on all visible columns therefore still get a fixed order. All keys
            // share one direction, and a null or unknown column throws.
            switch (sortInfo.Column)
            {
                case "LastName":
                    query.AddOrderByEntry("LastName", orderType);
                    query.AddOrderByEntry("FirstName", orderType);
                    query.AddOrderByEntry("BirthDate", orderType);
                    query.AddOrderByEntry("LatestMediaDate", orderType);
                    query.AddOrderByEntry("CardId", orderType);
                    query.AddOrderByEntry("Guid", orderType);
                    break;
                case "FirstName":
                    query.AddOrderByEntry("FirstName", orderType);
                    query.AddOrderByEntry("LastName", orderType);
                    query.AddOrderByEntry("BirthDate", orderType);
                    query.AddOrderByEntry("LatestMediaDate", orderType);
                    query.AddOrderByEntry("CardId", orderType);
                    query.AddOrderByEntry("Guid", orderType);
                    break;
                case "LatestMediaDate":
                    query.AddOrderByEntry("LatestMediaDate", orderType);
                    query.AddOrderByEntry("LastName", orderType);
                    query.AddOrderByEntry("FirstName", orderType);
                    query.AddOrderByEntry("BirthDate", orderType);
                    query.AddOrderByEntry("CardId", orderType);
                    query.AddOrderByEntry("Guid", orderType);
                    break;
                case "CardId":
                    query.AddOrderByEntry("CardId", orderType);
                    query.AddOrderByEntry("LastName", orderType);
                    query.AddOrderByEntry("FirstName", orderType);
                    query.AddOrderByEntry("BirthDate", orderType);
                    query.AddOrderByEntry("LatestMediaDate", orderType);
                    query.AddOrderByEntry("Guid", orderType);
                    break;
                case "BirthDate":
                    query.AddOrderByEntry("BirthDate", orderType);
                    query.AddOrderByEntry("LastName", orderType);
                    query.AddOrderByEntry("FirstName", orderType);
                    query.AddOrderByEntry("LatestMediaDate", orderType);
                    query.AddOrderByEntry("CardId", orderType);
                    query.AddOrderByEntry("Guid", orderType);
                    break;
                default:
                    throw new NotSupportedException(String.Concat("The sort column '", sortInfo.Column, "' is not supported"));
            }

            return query;
        }
    }
}
