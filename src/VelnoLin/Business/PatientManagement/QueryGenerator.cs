/*
 * Turns one free-text patient search into a QueryList of field filters and a sort order.
 * CreateQueryList chooses one of three shapes: a "last, first" name pair joined by And, a date
 * matched against birth date or latest media date joined by Or, or normalized text matched against
 * last name, first name and card id joined by Or. NormalizeSearchStringForDatabase maps the user
 * interface wild cards to the database ones and makes sure a trailing "%" is present. Each shape
 * goes first through AddDoctorQuery, which may wrap it in a new list, and then through
 * ApplySortOrder. Sort entries are therefore added to the outermost list that is returned.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;

#endregion

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Provides the query generation.
    /// </summary>
    internal static class QueryGenerator
    {
        /// <summary>
        /// Fields searched by the plain text branch of CreateQueryList, in this order; the card id
        /// field gets the variant that keeps leading spaces.
        /// </summary>
        private static readonly List<string> DEFAULT_SEARCH_FIELDS = new List<string> {
            PatientListDefinitions.LastNamePropertyName,
            PatientListDefinitions.FirstNamePropertyName,
            PatientListDefinitions.CardIdPropertyName
        };

        /// <summary>
        /// Normalizes the search string for the database by replacing the default wild cards with the db wild cards.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="trim">If set to <code>true</code> the <paramref name="searchText"/> is trimmed.
        /// If set to <code>false</code> the <paramref name="searchText"/> is only trimmed from the end.
        /// </param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Bezeichner darf keine Typnamen enthalten", Justification = "This function contains conline documentation with type names.")]
        public static string NormalizeSearchStringForDatabase(string searchText, bool trim = true)
        {
            // Null, empty or whitespace-only input becomes "%", so the method returns "%" for it.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                searchText = PatientListDefinitions.DefaultSearchText;
            }

            // With trim false, only trailing whitespace is removed, so "  12*" stays "  12" here,
            // while trim true gives "12".
            StringBuilder normalizedSearchString = new StringBuilder(trim ? searchText.Trim() : searchText.TrimEnd());

            // Characters the user typed as "_" or "%" are not changed and keep their database
            // meaning.
            normalizedSearchString.Replace(PatientListDefinitions.DEFAULT_SINGLE_CHARACTER_WILD_CARD, PatientListDefinitions.SQL_SINGLE_CHARACTER_WILD_CARD);
            normalizedSearchString.Replace(PatientListDefinitions.DEFAULT_ARBITRARY_CHARACTER_WILD_CARD, PatientListDefinitions.SQL_ARBITRARY_CHARACTER_WILD_CARD);

            string wildCardSql = PatientListDefinitions.SQL_ARBITRARY_CHARACTER_WILD_CARD.ToString();
            // The "%" is appended only when absent, so "Meier" becomes "Meier%" and "Mei*" becomes
            // "Mei%", not "Mei%%".
            if (!normalizedSearchString.ToString().EndsWith(wildCardSql))
            {
                normalizedSearchString.Append(wildCardSql);
            }

            return normalizedSearchString.ToString();
        }

        /// <summary>
        /// searchText must not be null, because Contains is called on it before any normalization.
        /// </summary>
        public static QueryList CreateQueryList(string searchText, int doctorId, string sortPropertyName = null,
            ListSortDirection? sortDirection = null)
        {
            if (sortPropertyName.IsNullOrWhiteSpace())
            {
                sortPropertyName = PatientListDefinitions.LastNamePropertyName;
            }

            // Since the direction is always set here, ApplySortOrder never keeps
            // QueryOrderType.None for calls from this method.
            if (!sortDirection.HasValue)
            {
                sortDirection = ListSortDirection.Ascending;
            }

            QueryList query;
            // A comma selects a search by last and first name, e.g. "Meier, Anna".
            if (searchText.Contains(PatientListDefinitions.DefaultNameSeparator.ToString()))
            {
                query = new AndQueryList();
                string[] parts = NormalizeSearchStringForDatabase(searchText)
                    .Split(PatientListDefinitions.DefaultNameSeparator);
                // Any other number of parts, such as "a,b,c" giving three, falls through to the
                // date and text branches, and the AndQueryList created above is replaced there.
                if (parts.Length == 2)
                {
                    string wildCardSql = PatientListDefinitions.SQL_ARBITRARY_CHARACTER_WILD_CARD.ToString();

                    // Leading spaces after the comma are removed and "%" is appended to each part,
                    // so "Meier" becomes "Meier%" for the last name.
                    query.AddQueryEntry(PatientListDefinitions.LastNamePropertyName,
                        $"{parts[0].TrimStart(PatientListDefinitions.SPACE)}{wildCardSql}");
                    query.AddQueryEntry(PatientListDefinitions.FirstNamePropertyName,
                        $"{parts[1].TrimStart(PatientListDefinitions.SPACE)}{wildCardSql}");

                    return ApplySortOrder(AddDoctorQuery(query, doctorId), sortPropertyName, sortDirection);
                }
            }

            // The raw search text is used, with "%" removed from both ends and trailing dots
            // removed, so "1.2.1980." is parsed as "1.2.1980" under the current culture's date
            // format; "*" is not removed here.
            if (DateTime.TryParse(
                    searchText.Trim(PatientListDefinitions.SQL_ARBITRARY_CHARACTER_WILD_CARD).TrimEnd(PatientListDefinitions.DOT),
                    CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.None, out DateTime date))
            {
                query = new OrQueryList();
                date = date.EnsureSidexisMinDataTime();

                // Or list: a patient matches if either the birth date or the latest media date
                // equals the parsed date.
                query.AddQueryEntry(PatientListDefinitions.BirthDatePropertyName, date);
                query.AddQueryEntry(PatientListDefinitions.LatestMediaDatePropertyName, date);

                return ApplySortOrder(AddDoctorQuery(query, doctorId), sortPropertyName, sortDirection);
            }

            // Reached for text that is neither a two-part name nor a date, including comma text
            // that does not split into exactly two parts.
            query = new OrQueryList();
            String searchTextWithWildCardFiltered = NormalizeSearchStringForDatabase(searchText);
            // Only the card id keeps leading spaces: "  42" is searched as "42%" in the name
            // fields and as "  42%" in the card id field.
            String searchTextWithWildCardNotFiltered = NormalizeSearchStringForDatabase(searchText, false);
            foreach (string fieldName in DEFAULT_SEARCH_FIELDS)
            {
                query.AddQueryEntry(fieldName, fieldName == PatientListDefinitions.CardIdPropertyName
                    ? searchTextWithWildCardNotFiltered
                    : searchTextWithWildCardFiltered);
            }

            return ApplySortOrder(AddDoctorQuery(query, doctorId), sortPropertyName, sortDirection);
        }

        /// <summary>
        /// Adds six order entries that share one direction: the chosen column first, then the other
        /// columns in a fixed order, with Key always last as the final tie-breaker.
        /// </summary>
        private static QueryList AddOrderByElements(QueryList query, string sortDefinitionIdentifier,
            QueryOrderType orderType)
        {
            if (sortDefinitionIdentifier == PatientListDefinitions.FirstNamePropertyName)
            {
                query.AddOrderByEntry(PatientListDefinitions.FirstNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LastNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.BirthDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LatestMediaDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.CardIdPropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.KeyPropertyName, orderType);
                return query;
            }
            if (sortDefinitionIdentifier == PatientListDefinitions.BirthDatePropertyName)
            {
                query.AddOrderByEntry(PatientListDefinitions.BirthDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LastNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.FirstNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LatestMediaDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.CardIdPropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.KeyPropertyName, orderType);
                return query;
            }
            if (sortDefinitionIdentifier == PatientListDefinitions.LatestMediaDatePropertyName)
            {
                query.AddOrderByEntry(PatientListDefinitions.LatestMediaDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LastNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.FirstNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.BirthDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.CardIdPropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.KeyPropertyName, orderType);
                return query;
            }
            if (sortDefinitionIdentifier == PatientListDefinitions.CardIdPropertyName)
            {
                query.AddOrderByEntry(PatientListDefinitions.CardIdPropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LastNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.FirstNamePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.BirthDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.LatestMediaDatePropertyName, orderType);
                query.AddOrderByEntry(PatientListDefinitions.KeyPropertyName, orderType);
                return query;
            }
            // Used for LastName and for any identifier not matched above, such as "Key" or
            // "AttendingDoctorId".
            query.AddOrderByEntry(PatientListDefinitions.LastNamePropertyName, orderType);
            query.AddOrderByEntry(PatientListDefinitions.FirstNamePropertyName, orderType);
            query.AddOrderByEntry(PatientListDefinitions.BirthDatePropertyName, orderType);
            query.AddOrderByEntry(PatientListDefinitions.LatestMediaDatePropertyName, orderType);
            query.AddOrderByEntry(PatientListDefinitions.CardIdPropertyName, orderType);
            query.AddOrderByEntry(PatientListDefinitions.KeyPropertyName, orderType);
            return query;
        }

        /// <summary>
        /// Converts the list direction into a QueryOrderType. A null direction, or a value other
        /// than the two handled below, leaves QueryOrderType.None on every order entry.
        /// </summary>
        private static QueryList ApplySortOrder(QueryList query, string sortDefinitionIdentifier,
            ListSortDirection? sortDirection)
        {
            // Both this method and CreateQueryList fall back to last name, so AddOrderByElements
            // always receives a column name.
            if (String.IsNullOrWhiteSpace(sortDefinitionIdentifier))
            {
                sortDefinitionIdentifier = PatientListDefinitions.LastNamePropertyName;
            }

            var orderType = QueryOrderType.None;
            if (sortDirection != null)
            {
                switch (sortDirection.Value)
                {
                    case ListSortDirection.Ascending:
                        orderType = QueryOrderType.Ascending;
                        break;
                    case ListSortDirection.Descending:
                        orderType = QueryOrderType.Descending;
                        break;
                }
            }

            return AddOrderByElements(query, sortDefinitionIdentifier, orderType);
        }

        private static QueryList AddDoctorQuery(QueryList query, int doctorId)
        {
            // A doctor id of 0 or less means no doctor filter, and the list is returned unchanged.
            if (doctorId < 1)
            {
                return query;
            }

            // The list is wrapped in a new And list holding the doctor entry plus the original
            // list as a sub query. Callers must therefore use the returned list, not the one
            // passed in.
            var doctorQuery = new AndQueryList();
            // For "Meier" and doctor 7 the result is And(AttendingDoctorId = 7, Or(LastName
            // "Meier%", FirstName "Meier%", CardId "Meier%")).
            doctorQuery.AddQueryEntry(PatientListDefinitions.AttendingDoctorIdPropertyName, doctorId);
            doctorQuery.AddSubQueryList(query);
            return doctorQuery;
        }
    }
}
