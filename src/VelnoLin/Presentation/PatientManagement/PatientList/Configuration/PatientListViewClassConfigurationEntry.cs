/*
 * Holds the list settings for one view class: the column the list is sorted by, the sort
 * direction, and a per-column settings dictionary keyed by string. Each property stores the given
 * value with no checks, so null is kept as given.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.PatientManagement.PatientList.Configuration
{
    [Serializable]
    public class PatientListViewClassConfigurationEntry
    {
        private string _sortColumn;
        /// <summary>
        /// Reads as Ascending, the enum's zero value, until a direction is assigned.
        /// </summary>
        private ListSortDirection _sortDirection;
        /// <summary>
        /// Stays null after construction because nothing here creates it, so callers must handle a
        /// missing dictionary.
        /// </summary>
        private SerializableDictionary<string, PatientListColumnConfigurationEntry> _columnConfiguration;

        public PatientListViewClassConfigurationEntry() { }

        public string SortColumn
        {
            get
            {
                return _sortColumn;
            }
            set
            {
                _sortColumn = value;
            }
        }

        public ListSortDirection SortDirection
        {
            get
            {
                return _sortDirection;
            }
            set
            {
                _sortDirection = value;
            }
        }

        public SerializableDictionary<string, PatientListColumnConfigurationEntry> ColumnConfiguration
        {
            get
            {
                return _columnConfiguration;
            }
            set
            {
                _columnConfiguration = value;
            }
        }
    }
}
