/*
 * Wraps one DirectoryMonitorConfiguration for editing in a WPF form and reports per-field
 * validation errors through IDataErrorInfo. The constructor copies every value into private
 * fields. Each property setter hands its field by ref to the base CompareSetRaiseProperty helper,
 * along with a lambda naming the property. The string indexer asks the shared
 * MonitoringConfigurationValidator about Name and Directory whenever a binding queries a column.
 * ToDirectoryMonitorConfiguration in the extensions class turns the edited state back into a
 * configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using VelnoLin.Presentation.Common;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    internal class DirectoryMonitorConfigurationViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Supplied by the caller and used only by the indexer. Directory is checked through the
        /// validator method that also touches the file system.
        /// </summary>
        private readonly MonitoringConfigurationValidator _monitoringConfigurationValidator;
        private Guid _guid;
        private string _name;
        private string _directory;
        private string _icon;
        private bool _includeSubfolders;
        private bool _deleteSourceFiles;
        private bool _interactiveAssociation;

        public DirectoryMonitorConfigurationViewModel(DirectoryMonitorConfiguration directoryMonitorConfiguration, MonitoringConfigurationValidator monitoringConfigurationValidator)
        {
            _monitoringConfigurationValidator = monitoringConfigurationValidator;
            // Fields are assigned directly rather than through the properties, so building the
            // view model calls no setters and raises nothing.
            _guid = directoryMonitorConfiguration.Guid;
            _name = directoryMonitorConfiguration.Name;
            _directory = directoryMonitorConfiguration.Directory;
            _icon = directoryMonitorConfiguration.Icon;
            _includeSubfolders = directoryMonitorConfiguration.IncludeSubfolders;
            _deleteSourceFiles = directoryMonitorConfiguration.DeleteSourceFiles;
            _interactiveAssociation = directoryMonitorConfiguration.InteractiveAssociation;
            // The ObservableCollection constructor copies the source list's elements, so adding or
            // removing extensions here leaves the original configuration's list unchanged.
            FileExtensions = new ObservableCollection<string>(directoryMonitorConfiguration.FileExtensions);
        }

        public Guid Guid
        {
            get { return _guid; }
            set
            {
                CompareSetRaiseProperty(ref _guid, value, () => Guid);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                CompareSetRaiseProperty(ref _name, value, () => Name);
            }
        }

        public string Directory
        {
            get { return _directory; }
            set
            {
                CompareSetRaiseProperty(ref _directory, value, () => Directory);
            }
        }

        public string Icon
        {
            get { return _icon; }
            set
            {
                CompareSetRaiseProperty(ref _icon, value, () => Icon);
            }
        }

        public bool IncludeSubfolders
        {
            get { return _includeSubfolders; }
            set
            {
                CompareSetRaiseProperty(ref _includeSubfolders, value, () => IncludeSubfolders);
            }
        }

        public bool DeleteSourceFiles
        {
            get { return _deleteSourceFiles; }
            set
            {
                CompareSetRaiseProperty(ref _deleteSourceFiles, value, () => DeleteSourceFiles);
            }
        }

        public bool InteractiveAssociation 
        {
            get { return _interactiveAssociation; }
            set
            {
                CompareSetRaiseProperty(ref _interactiveAssociation, value, () => InteractiveAssociation);
            }
        }

        public ObservableCollection<string> FileExtensions { get; private set; }

        public string Error
        {
            // The object-level error is always empty; every reported error belongs to a single
            // property.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // Binding passes the property name. For example, a Directory starting with two
                // backslashes gets the UNC-path message before any existence or write check runs.
                // Every other property name validates as empty.
                if (columnName == "Name")
                    return _monitoringConfigurationValidator.ValidateDirectoryMonitorName(Name);
                if (columnName == "Directory")
                    return _monitoringConfigurationValidator.ValidateMonitoredDirectoryForUserInteraction(Directory);
                return string.Empty;
            }
        }
    }
}
