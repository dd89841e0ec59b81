/*
 * Keeps the patient list's sort order and five grid column settings for one view class, loading
 * them from and saving them to station-specific configuration through the injected configuration
 * manager. LoadConfigurationAsync fetches the stored PatientListConfiguration, and
 * ApplyConfigurationData copies the entry keyed by ViewClassIdentifier onto SortInfo and the
 * columns; SaveConfigurationAsync writes them back. Changes are tracked in two places: the private
 * _isChanged flag for sorting and each column's IsChanged flag. HasChanges reads both, and
 * ClearChangeFlags resets both after a load or a completed store. ApplyHipaaConfiguration
 * separately limits which columns may be shown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;
using VelnoLin.Tools;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed class PatientListConfigurationViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Set only by the SortInfo setter; column edits are tracked on the columns themselves.
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// Last loaded configuration document. A save rewrites it with the other view classes'
        /// entries intact, and applying the same instance again is skipped.
        /// </summary>
        private PatientListConfiguration _configurationData;
        private IFenterixCategorizedConfiguration _configurationManager;
        private SortInfo _sortInfo;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Key into PatientListConfiguration.Entries that selects this view's stored settings.
        /// </summary>
        internal string ViewClassIdentifier { get; set; }
        public SortInfo SortInfo
        {
            get => _sortInfo;
            set
            {
                // Assigning an equal value raises no event and does not mark the model changed.
                if (_sortInfo != value)
                {
                    _sortInfo = value;
                    _isChanged = true;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Columns are found by reflection on their property type, so any property of this type
        /// takes part in load, save and change tracking. Index gives the default order 0 to 4.
        /// </summary>
        public PatientListGridColumnConfigurationViewModel LastNameColumn { get; } =
            new PatientListGridColumnConfigurationViewModel { Id = "LastName", Index = 0, ShouldBeVisible = true }; 
        public PatientListGridColumnConfigurationViewModel FirstNameColumn { get; } =
            new PatientListGridColumnConfigurationViewModel { Id = "FirstName", Index = 1, ShouldBeVisible = true };
        public PatientListGridColumnConfigurationViewModel BirthDateColumn { get; } =
            new PatientListGridColumnConfigurationViewModel { Id = "BirthDate", Index = 2, ShouldBeVisible = true };
        public PatientListGridColumnConfigurationViewModel CardIdColumn { get; } =
            new PatientListGridColumnConfigurationViewModel { Id = "CardId", Index = 3, ShouldBeVisible = true };
        public PatientListGridColumnConfigurationViewModel LatestMediaDateColumn { get; } =
            new PatientListGridColumnConfigurationViewModel { Id = "LatestMediaDate", Index = 4, ShouldBeVisible = true };

        public PatientListConfigurationViewModel(IFenterixCategorizedConfiguration configurationManager)
        {
            _sortInfo = new SortInfo("LastName", ListSortDirection.Ascending);

            _configurationManager = configurationManager;
        }

        /// <summary>
        /// Sets CanBeVisible on the last name, first name, card id and birth date columns;
        /// LatestMediaDateColumn is left as it is. A null configuration, or one with
        /// UseOnPatientTables false, allows all four columns again.
        /// </summary>
        public void ApplyHipaaConfiguration(HipaaConfiguration hipaa)
        {
            if (hipaa != null && hipaa.UseOnPatientTables)
            {
                LastNameColumn.CanBeVisible = hipaa.ShowLastName;
                FirstNameColumn.CanBeVisible = hipaa.ShowFirstName;
                CardIdColumn.CanBeVisible = hipaa.ShowCardId;
                BirthDateColumn.CanBeVisible = hipaa.ShowBirthDate;
            }
            else
            {
                LastNameColumn.CanBeVisible = true;
                FirstNameColumn.CanBeVisible = true;
                CardIdColumn.CanBeVisible = true;
                BirthDateColumn.CanBeVisible = true;
            }
        }

        private void ApplyConfigurationData(PatientListConfiguration configData)
        {
            // Reference comparison: applying the same instance again skips the copy but still
            // clears the change flags below.
            if (_configurationData != configData)
            {
                _configurationData = configData;

                if (_configurationData.Entries.TryGetValue(ViewClassIdentifier, out PatientListViewClassConfigurationEntry classEntry))
                {
                    // Assigns only when column or direction differ, so an equal stored sort raises
                    // no PropertyChanged.
                    if (SortInfo.Column != classEntry.SortColumn || SortInfo.Direction != classEntry.SortDirection)
                    {
                        SortInfo = new SortInfo(classEntry.SortColumn, classEntry.SortDirection);
                    }

                    if (classEntry.ColumnConfiguration != null)
                    {
                        foreach (var column in GetType().GetProperties().Where(prop => prop.PropertyType == typeof(PatientListGridColumnConfigurationViewModel)).Select<PropertyInfo, PatientListGridColumnConfigurationViewModel>(prop => (PatientListGridColumnConfigurationViewModel) prop.GetValue(this)))
                        {
                            if (classEntry.ColumnConfiguration.TryGetValue(column.Id, out PatientListColumnConfigurationEntry colEntry))
                            {
                                // A missing stored Index or IsVisible keeps the current value, but
                                // Width is always taken, so a stored null clears the width. For
                                // example, a BirthDate entry with Index null and IsVisible false
                                // leaves Index at 2 and hides the column.
                                column.Index = colEntry.Index ?? column.Index;
                                column.ShouldBeVisible = colEntry.IsVisible ?? column.ShouldBeVisible;
                                column.Width = colEntry.Width;
                            }
                        }
                    }
                }
            }

            // The assignments above trip the setters' change flags; clearing them keeps freshly
            // loaded values from counting as user edits.
            ClearChangeFlags();
        }

        public async Task LoadConfigurationAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (_configurationManager != null)
            {
                // A missing stored configuration becomes an empty one. Because of
                // ConfigureAwait(false), the rest of the method may run on a thread pool thread,
                // including any PropertyChanged events raised while applying.
                PatientListConfiguration configData = await _configurationManager.LoadStationSpecificConfigurationForAsync<PatientListConfiguration>(cancellationToken).ConfigureAwait(false) ?? new PatientListConfiguration();

                ApplyConfigurationData(configData);
            }
        }

        public async Task SaveConfigurationAsync()
        {
            // Without a manager or without any pending change, the call does nothing.
            if (_configurationManager != null && HasChanges())
            {
                // If nothing was loaded yet, the stored document is fetched first so that other
                // view classes' entries survive the store.
                if (_configurationData == null)
                {
                    _configurationData = await _configurationManager.LoadStationSpecificConfigurationForAsync<PatientListConfiguration>().ConfigureAwait(false) ?? new PatientListConfiguration();
                }

                if (string.IsNullOrEmpty(ViewClassIdentifier))
                {
                    throw new NullReferenceException($"The property {nameof(ViewClassIdentifier)} is null.");
                }

                // A view class that has no entry yet gets a new one before it is written.
                if (!_configurationData.Entries.TryGetValue(ViewClassIdentifier, out PatientListViewClassConfigurationEntry classEntry))
                {
                    classEntry = new PatientListViewClassConfigurationEntry();
                    _configurationData.Entries[ViewClassIdentifier] = classEntry;
                }

                {
                    classEntry.SortColumn = SortInfo.Column;
                    classEntry.SortDirection = SortInfo.Direction;
                    // The column map is replaced, not merged, so it holds exactly the column
                    // properties found now.
                    classEntry.ColumnConfiguration = new SerializableDictionary<string, PatientListColumnConfigurationEntry>();
                    foreach (var column in GetType().GetProperties().Where(prop => prop.PropertyType == typeof(PatientListGridColumnConfigurationViewModel)).Select<PropertyInfo, PatientListGridColumnConfigurationViewModel>(prop => (PatientListGridColumnConfigurationViewModel) prop.GetValue(this)))
                    {
                        classEntry.ColumnConfiguration.Add(column.Id, new PatientListColumnConfigurationEntry { Index = column.Index, IsVisible = column.ShouldBeVisible, Width = column.Width});
                    }

                    // Stores the whole document, not just this view's entry.
                    await _configurationManager.StoreStationSpecificConfigurationAsync(_configurationData).ConfigureAwait(false);

                    // Flags are cleared only after the store completes; if it throws, the changes
                    // stay pending for the next save.
                    ClearChangeFlags();
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// True when the sort changed or any column's IsChanged is set.
        /// </summary>
        private bool HasChanges()
        {
            if (_isChanged)
            {
                return true;
            }

            return GetType().GetProperties().Where(prop => prop.PropertyType == typeof(PatientListGridColumnConfigurationViewModel)).Select(prop => (PatientListGridColumnConfigurationViewModel) prop.GetValue(this)).Any(column => column.IsChanged);
        }

        private void ClearChangeFlags()
        {
            foreach (var column in GetType().GetProperties().Where(prop => prop.PropertyType == typeof(PatientListGridColumnConfigurationViewModel)).Select(prop => (PatientListGridColumnConfigurationViewModel) prop.GetValue(this)))
            {
                column.IsChanged = false;
            }
            _isChanged = false;

        }

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // The local copy means a handler removed on another thread between the check and the
            // call cannot cause a null invocation.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
