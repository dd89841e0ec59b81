#region Using Directives

using System.Collections.Generic;

#endregion

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Provides the supported column keys and support structures for a patient list.
    /// </summary>
    public static class PatientListDefinitions
    {
        #region Fields

        /// <summary> SPACE character literal. </summary>
        internal const char SPACE = ' ';

        /// <summary> . character literal. </summary>
        internal const char DOT = '.';

        #region Wild Cards

        /// <remarks>
        /// The "?" is used by the user interface to denote a exact single character wild card text search
        /// at the position of the "?" (question mark). 
        /// </remarks>
        internal const char DEFAULT_SINGLE_CHARACTER_WILD_CARD = '?';
        /// <summary>
        /// The "_" is used by the db to denote a exact single character wild card
        /// text search at the position of the "_" (underscore).
        /// </summary>
        internal const char SQL_SINGLE_CHARACTER_WILD_CARD = '_';
        /// <remarks>
        /// The "*" is used by the user interface to denote a arbitrary number of 
        /// characters wild card text search at the position of the "*" (asterisk).
        /// </remarks>
        internal const char DEFAULT_ARBITRARY_CHARACTER_WILD_CARD = '*';
        /// <summary>
        /// The "%" is used by the db to denote a (includes zero) arbitrary number of 
        /// chracters wild card text search at the position of the "%" (percentage sign).
        /// </summary>
        internal const char SQL_ARBITRARY_CHARACTER_WILD_CARD = '%';

        #endregion

        /// <summary>
        /// The default name separator for the patient list table.
        /// </summary>
        /// <value>The default name separator.</value>
        /// <remarks> benötigt von QueryGenerator </remarks>
        private const char DEFAULT_NAME_SEPARATOR = ',';
        /// <summary>
        /// The default sort column separator for the patient list table.
        /// </summary>
        /// <value>The default sort column separator.</value>
        private const char DEFAULT_SORT_COLUMN_SEPARATOR = ';';

        /// <summary>
        /// The default search text for the patient list table.
        /// </summary>
        /// <value>The default search text.</value>
        /// <remarks> Benötigt von QueryGenerator </remarks>
        private const string DEFAULT_SEARCH_TEXT = "%";

        /// <summary> KEYWORD: patient guid of the currently selected patient. </summary>
        private const string PATIENT_GUID_KEY_NAME = "PatientGuid";

        /// <summary> KEYWORD: name of the ordering column. </summary>
        private const string ORDER_COLUMN_KEY_NAME = "OrderColumn";

        /// <summary>
        /// Keyword text for ascending sort order, exposed through KeyWordAscendingSortOrder.
        /// </summary>
        private const string ASCENDING_SORT_ORDER_STRING = "ASC";
        /// <summary>
        /// Keyword text for descending sort order, exposed through KeyWordDescendingSortOrder.
        /// </summary>
        private const string DESCENDING_SORT_ORDER_STRING = "DESC";

        /// <summary> KEYWORD: text search term. </summary>
        private const string TEXT_SEARCH = "TextSearch";

        /// <summary> KEYWORD: date search start of the search period. </summary>
        private const string DATE_SEARCH_START = "DateSearchStart";
        /// <summary> KEYWORD: date search end of the search period. </summary>
        private const string DATE_SEARCH_END = "DateSearchEnd";

        /// <summary>
        /// KEYWORD: doctor id. This is the keyword text, not the column name; the column the doctor
        /// filter matches is AttendingDoctorIdPropertyName.
        /// </summary>
        private const string DOCTOR_ID = "DoctorId";

        /// <summary> Preload half cache size in pages.</summary>
        private const int DEFAULT_HALF_CACHE_SIZE_IN_PAGES = 1;
        /// <summary> Preload cache size in pages.</summary>
        private const int DEFAULT_CACHE_SIZE_IN_PAGES = DEFAULT_HALF_CACHE_SIZE_IN_PAGES * 2 + 1;

        /// <summary> Preload size per query in pages.</summary>
        private const int DEFAULT_PAGE_SIZE = 100;

        /// <summary> Minimun preload cache half size in pages.</summary>
        private const int MINIMUM_HALF_CACHE_SIZE_IN_PAGES = 0;
        /// <summary> Maximum preload cache half size in pages.</summary>
        private const int MAXIMUM_HALF_CACHE_SIZE_IN_PAGES = 500;
        /// <summary> Minimun preload size per query in pages.</summary>
        private const int MINIMUM_PAGE_SIZE = 50;
        /// <summary> Maximum preload size per query in pages.</summary>
        private const int MAXIMUM_PAGE_SIZE = 100000;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the default name separator for the patient list.
        /// </summary>
        /// <value>The default name separator.</value>
        public static char DefaultNameSeparator => DEFAULT_NAME_SEPARATOR;

        /// <summary>
        /// Gets the default sort column separator for the patient list.
        /// </summary>
        /// <value>The default sort column separator.</value>
        public static char DefaultSortColumnSeparator => DEFAULT_SORT_COLUMN_SEPARATOR;

        /// <summary>
        /// Gets the default search text for the patient list.
        /// </summary>
        /// <value>The default search text.</value>
        public static string DefaultSearchText => DEFAULT_SEARCH_TEXT;

        /// <summary>
        /// Supported column name keys.
        /// </summary>
        public static IReadOnlyList<string> NamesOfSupportedColumns => new List<string>() { LastNamePropertyName, FirstNamePropertyName, BirthDatePropertyName, CardIdPropertyName, LatestMediaDatePropertyName };

        /// <summary> Gets the patient GUID keyword. </summary>
        public static string KeyWordPatientGuid => PATIENT_GUID_KEY_NAME;
        /// <summary> Gets the name of the order column. </summary>
        public static string KeyWordOrderColumn => ORDER_COLUMN_KEY_NAME;
        /// <summary> Gets the descending keyword. </summary>
        public static string KeyWordDescendingSortOrder => DESCENDING_SORT_ORDER_STRING;
        /// <summary> Gets the ascending keyword. </summary>
        public static string KeyWordAscendingSortOrder => ASCENDING_SORT_ORDER_STRING;

        /// <summary> Gets the text search keyword. </summary>
        public static string TextSearch => TEXT_SEARCH;

        /// <summary> Gets the date search start keyword. </summary>
        public static string DateSearchStart => DATE_SEARCH_START;

        /// <summary> Gets the date search end keyword. </summary>
        public static string DateSearchEnd => DATE_SEARCH_END;

        /// <summary>
        /// Gets the doctor id keyword.
        /// </summary>
        public static string DoctorId => DOCTOR_ID;

        /// <summary> Gets the key property name. </summary>
        public static string KeyPropertyName { get; } = "Key";

        /// <summary> Gets the last name property name. </summary>
        public static string LastNamePropertyName { get; } = "LastName";

        /// <summary> Gets the first name property name. </summary>
        public static string FirstNamePropertyName { get; } = "FirstName";

        /// <summary> Gets the birth date property name. </summary>
        public static string BirthDatePropertyName { get; } = "BirthDate";

        /// <summary> Gets the card identifier property name. </summary>
        public static string CardIdPropertyName { get; } = "CardId";

        /// <summary> Gets the latest media date property name. </summary>
        public static string LatestMediaDatePropertyName { get; } = "LatestMediaDate";

        /// <summary>
        /// Column that QueryGenerator filters on when a doctor id of 1 or more is given. It is not
        /// in NamesOfSupportedColumns.
        /// </summary>
        public static string AttendingDoctorIdPropertyName { get; } = "AttendingDoctorId";

        /// <summary> Preload half size of the preload cache in pages. </summary>
        public static int DefaultHalfCacheSizeInPages => DEFAULT_HALF_CACHE_SIZE_IN_PAGES;
        /// <summary> Full size of the preload cache in pages. </summary>
        public static int DefaultCacheSizeInPages => DEFAULT_CACHE_SIZE_IN_PAGES;

        /// <summary>
        /// Default page size of 100 lies between MinimumPageSize (50) and MaximumPageSize (100000).
        /// With the default half cache of 1 page, the full cache is 1 * 2 + 1 = 3 pages: the
        /// current page plus one on each side, so 300 at the default page size.
        /// </summary>
        public static int DefaultPageSize => DEFAULT_PAGE_SIZE;

        /// <summary> Minimum half size of the preload cache in pages. </summary>
        public static int MinimumHalfCacheSizeInPages => MINIMUM_HALF_CACHE_SIZE_IN_PAGES;
        /// <summary> Maximum half size of the preload cache in pages. </summary>
        public static int MaximumHalfCacheSizeInPages => MAXIMUM_HALF_CACHE_SIZE_IN_PAGES;
        /// <summary> Minimum preload size per query in pages.</summary>
        public static int MinimumPageSize => MINIMUM_PAGE_SIZE;
        /// <summary> Maximum preload size per query in pages.</summary>
        public static int MaximumPageSize => MAXIMUM_PAGE_SIZE;

        #endregion

        // Ende - class PatientListDefinitions
    }
}
