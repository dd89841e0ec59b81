using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Presentation.Export
{
    /// <summary>
    ///     The view model of the export profiles configuration view.
    /// </summary>
    public class ExportProfilesConfigViewModel : ViewModelBase, IExportProfilesConfigViewModel
    {
        private readonly ILogger _logger;
        private IFenterixUICommand _addOutputProfileCommand;
        private IFenterixUICommand _deleteOutputProfileCommand;
        private OutputProfileViewModel _selectedProfile;
        private Random _random = new Random();
        private IExportProfilesConfigModel _model;
        private ObservableCollection<OutputProfileViewModel> _profileList;
        private string _globalInfoString;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="loggerService">The logger service.</param>
        public ExportProfilesConfigViewModel(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        ///     Gets the <see cref="IExportProfilesConfigModel"/> object that is the data model of this view.
        /// </summary>
        public IExportProfilesConfigModel Model
        {
            get
            {
                return _model;
            }
            // Setting the model rebuilds the whole profile list and replaces the collection
            // instance, but raises no change notification, so bindings that already hold
            // ProfileList keep showing the old collection.
            set
            {
                _model = value;
                _profileList = new ObservableCollection<OutputProfileViewModel>();
                Model.ExportProfilesConfigOptions.OutputProfiles.ForEach(profile => _profileList.Add(new OutputProfileViewModel(profile)));
            }
        }
        /// <summary>
        /// Gets the AddOutputProfile command.
        /// </summary>
        public IFenterixUICommand AddOutputProfileCommand
        {
            // Adding is allowed only while the model content is valid, so a profile cannot be
            // added while a validation error is pending.
            get { return _addOutputProfileCommand ?? (_addOutputProfileCommand = new FenterixUICommand(o => AddOutputProfile(), o => Model.Content.IsValid)); }
        }

        /// <summary>
        /// Gets the DeleteOutputProfile command.
        /// </summary>
        public IFenterixUICommand DeleteOutputProfileCommand
        {
            get { return _deleteOutputProfileCommand ?? (_deleteOutputProfileCommand = new FenterixUICommand(o => DeleteOutputProfile(), 
                o => CanDeleteOutputProfile())); }
        }
        
        /// <summary>
        /// Gets the profilelist to show.
        /// </summary>
        public ObservableCollection<OutputProfileViewModel> ProfileList 
        {
            get
            {
                return _profileList;
            }
        }

        /// <summary>
        /// Gets and sets the selected output profile.
        /// </summary>
        public OutputProfileViewModel SelectedProfile
        {
            get
            {
                // With nothing selected, reading the selection selects the first profile through
                // the setter, so the dependent properties are notified; with an empty list it
                // stays null.
                if (_selectedProfile == null)
                {
                    if (ProfileList.Count > 0)
                    {
                        return SelectedProfile = ProfileList[0];
                    }
                }

                return _selectedProfile;
            }
            
            set
            {
                // Every property that reads the selected profile is re-notified here, and delete
                // availability depends on the selection, so its command is requeried.
                _selectedProfile = value;
                RaisePropertyChanged(() => SelectedProfile);
                RaisePropertyChanged(() => ProfileName);
                RaisePropertyChanged(() => SelectedExportFormat);
                RaisePropertyChanged(() => SelectedReportType);
                RaisePropertyChanged(() => SelectedScanType);
                RaisePropertyChanged(() => SelectedVolumeType);
                RaisePropertyChanged(() => SelectedAudioType);
                RaisePropertyChanged(() => SelectedProfileType);
                RaisePropertyChanged(() => Anonymize);
                RaisePropertyChanged(() => EnableAudioTypes);
                RaisePropertyChanged(() => EnableReportTypes);
                RaisePropertyChanged(() => EnableScanTypes);
                RaisePropertyChanged(() => EnableVolumeTypes);
                DeleteOutputProfileCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets and sets the profile type.
        /// </summary>
        public ProfileType SelectedProfileType
        {
            get
            {
                // With no selection, the first available type is shown; the setter, by contrast,
                // needs a selection.
                if (_selectedProfile != null)
                {
                    return _selectedProfile.ProfileType;
                }
                else
                {
                    return ProfileTypes.FirstOrDefault();
                }
            }

            set
            {
                // Unlike the other Selected setters, this one neither checks for a selection nor
                // compares with the current value, so it always marks the configuration as
                // modified.
                _selectedProfile.ProfileType = value;
                Model.Content.IsModified = true;
                RaisePropertyChanged(() => SelectedProfileType);
            }
        }

        /// <summary>
        /// Gets the possible profile types.
        /// </summary>
        public IList<ProfileType> ProfileTypes
        {
            get
            {
                return Model.ProfileTypes;
            }         
        }

        /// <summary>
        ///     Gets the list of possible export formats.
        /// </summary>
        public IList<CodecFileFormat> ExportFormats
        {
            get
            {
                return Model.ExportFormats;
            } 
        }

        /// <summary>
        /// Gets the list of possible report types.
        /// </summary>
        public IList<string> ReportTypes
        {
            get
            {
                return Model.ReportTypes;
            }
        }

        /// <summary>
        /// Gets the list of possible audio types.
        /// </summary>
        public IList<string> AudioTypes
        {
            get
            {
                return Model.AudioTypes;
            }
        }

        /// <summary>
        /// Gets the list of possible scan types.
        /// </summary>
        public IList<string> ScanTypes
        {
            get
            {
                return Model.ScanTypes;
            }
        }
        
        /// <summary>
        /// Gets the list of possible volume types.
        /// </summary>
        public IList<string> VolumeTypes
        {
            get
            {
                return Model.VolumeTypes;
            }
        }
        
        /// <summary>
        /// Gets the profile name of the selected output profile.
        /// </summary>
        public string ProfileName
        {
            get
            {
                if (_selectedProfile != null)
                {
                    return _selectedProfile.ProfileName;
                }

                return null;
            }

            set
            {
                if (_selectedProfile != null && _selectedProfile.ProfileName != value)
                {
                    _selectedProfile.ProfileName = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => ProfileName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected export format.
        /// </summary>
        public CodecFileFormat SelectedExportFormat
        {
            get
            {
                if (_selectedProfile != null)
                {
                    // Single requires exactly one format with the stored key; a profile whose
                    // format is not in the list, or a key listed twice, throws here.
                    return Model.ExportFormats.Single(t => t.Key == _selectedProfile.ExportFormatGuid);
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // The new value must not be null, because its key is read before any comparison.
                if (_selectedProfile != null && _selectedProfile.ExportFormatGuid != value.Key)
                {
                    _selectedProfile.ExportFormatGuid = value.Key;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => SelectedExportFormat);
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected <see cref="ReportType"/>.
        /// </summary>
        public string SelectedReportType
        {
            get
            {
                if (_selectedProfile != null)
                {
                    return _selectedProfile.ReportType;
                }

                return null;
            }

            set
            {
                if (_selectedProfile != null && _selectedProfile.ReportType != value)
                {
                    _selectedProfile.ReportType = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => SelectedReportType);
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected <see cref="ScanType"/>.
        /// </summary>
        public string SelectedScanType
        {
            get
            {
                if (_selectedProfile != null)
                {
                    return _selectedProfile.ScanType;
                }

                return null;
            }

            set
            {
                if (_selectedProfile != null && _selectedProfile.ScanType != value)
                {
                    _selectedProfile.ScanType = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => SelectedScanType);
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected <see cref="AudioType"/>.
        /// </summary>
        public string SelectedAudioType
        {
            get
            {
                if (_selectedProfile != null)
                {
                    return _selectedProfile.AudioType;
                }

                return null;
            }

            set
            {
                if (_selectedProfile != null && _selectedProfile.AudioType != value)
                {
                    _selectedProfile.AudioType = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => SelectedAudioType);
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected <see cref="VolumeType"/>.
        /// </summary>
        public string SelectedVolumeType
        {
            get
            {
                if (_selectedProfile != null)
                {
                    return _selectedProfile.VolumeType;
                }

                return null;
            }

            set
            {
                if (_selectedProfile != null && _selectedProfile.VolumeType != value)
                {
                    _selectedProfile.VolumeType = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => SelectedVolumeType);
                }
            }
        }

        /// <summary>
        /// Gets and sets the state of the <see cref="Anonymize" /> checkbox.
        /// </summary>
        public bool Anonymize
        {
            get
            {
                if (_selectedProfile != null)
                {
                    return _selectedProfile.Anonymize;
                }

                return false;
            }

            set
            {
                if (_selectedProfile != null && _selectedProfile.Anonymize != value)
                {
                    _selectedProfile.Anonymize = value;
                    Model.Content.IsModified = true;
                    RaisePropertyChanged(() => Anonymize);
                }
            }
        }

        #region IPreSaveValidatingViewModel Members

        /// <summary>
        ///     Gets any global error strings for this view model. These are usually errors that are not specific to a feature.
        /// </summary>
        public string GlobalErrorString
        {
            get { return string.Empty; }
        }

        /// <summary>
        ///     Gets or sets any information about the inputted values that passed the error check. Global message is for more
        ///     generalized errors.
        /// </summary>
        public string GlobalInfoString
        {
            get
            {
                return _globalInfoString;
            }
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged(() => GlobalInfoString);
            }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="VolumeType"/> types should be enabled.
        /// </summary>
        public bool EnableVolumeTypes
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="ScanType"/> types should be enabled.
        /// </summary>
        public bool EnableScanTypes
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="ReportType"/> types should be enabled.
        /// </summary>
        public bool EnableReportTypes
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="AudioType"/> types should be enabled.
        /// </summary>
        public bool EnableAudioTypes
        {
            get { return false; }
        }

        #endregion

        #region IDataErrorInfo Members

        /// <inheritdoc />
        public string Error
        {
            get { return string.Empty; }
        }

        /// <inheritdoc />
        public string this[string columnName]
        {
            get
            {
                // Only ProfileName is validated, and only it sets or clears the shared validation
                // error; any other column has no error and leaves it as it is.
                if (columnName == "ProfileName")
                {
                    if (string.IsNullOrEmpty(ProfileName))
                    {
                        Model.Content.ValidationError = Evvovik.Export.Resources.Properties.Resources.ProfileNameError;
                        // The validation error controls whether the add command can run, so
                        // commands are requeried whenever it changes.
                        CommandManager.InvalidateRequerySuggested();
                        return Evvovik.Export.Resources.Properties.Resources.ProfileNameError;
                    }

                    // No Errors
                    Model.Content.ValidationError = string.Empty;
                    CommandManager.InvalidateRequerySuggested();
                }

                return string.Empty;
            }
        }

		#endregion
		
		#region Private Methods

		/// <summary>
		/// Each available list must hold at least one entry, because the new profile takes the
		/// first item of each; an empty list throws here.
		/// </summary>
		private void AddOutputProfile()
        {
            var model = new OutputProfile();
            model.ProfileName = GetNewDefaultName();
            model.Key = CreateNewKey();
            model.ExportFormatGuid = ExportFormats[0].Key;
            model.ReportType = ReportTypes[0];
            model.ScanType = ScanTypes[0];
            model.AudioType = AudioTypes[0];
            model.VolumeType = VolumeTypes[0];
            // New profiles start anonymised.
            model.Anonymize = true;
            Model.ExportProfilesConfigOptions.OutputProfiles.Add(model);
            OutputProfileViewModel item = new OutputProfileViewModel(model);
            ProfileList.Add(item);
            // The selection is set after the profile is in both the option list and ProfileList,
            // so the notifications raised by the setter see the new item.
            SelectedProfile = item;
            Model.Content.IsModified = true;
        }

        private void DeleteOutputProfile()
        {
            // Deletion is blocked for the default profile in the method itself as well as in the
            // command's can-execute check.
            if (Model.IsDefaultProfile(SelectedProfile.Model))
            {
                return;
            }

            Model.ExportProfilesConfigOptions.OutputProfiles.Remove(SelectedProfile.Model);
            // After removal, the selection still points at the deleted profile; it is not moved to
            // another item.
            ProfileList.Remove(SelectedProfile);
            Model.Content.IsModified = true;
        }

        private bool CanDeleteOutputProfile()
        {
            if (_selectedProfile == null)
            {
                return false;
            }
            else
            {
                return !Model.IsDefaultProfile(SelectedProfile.Model);
            }
        }

        /// <summary>
        /// Worked example: if the list holds the default name followed by 1 and by 3, the result is
        /// that name followed by 4. Names that share the prefix but end in something other than a
        /// number are logged and skipped, and with no numbered names the result ends in 1.
        /// </summary>
        private string GetNewDefaultName()
        {
            string defaultName = Evvovik.Export.Resources.Properties.Resources.UndefinedOutputProfile;
            int maxNumber = 1;
            foreach (OutputProfileViewModel vm in _profileList)
            {
                if (vm.ProfileName.StartsWith(defaultName))
                {
                    // A name equal to the bare prefix leaves an empty string, which does not parse
                    // and is logged.
                    string numberString = vm.ProfileName.Substring(defaultName.Length);
                    try
                    {
                        int number = int.Parse(numberString);
                        if (number >= maxNumber)
                        {
                            maxNumber = number + 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                }
            }

            return defaultName + maxNumber;
        }

        /// <summary>
        /// Draws random non-negative keys until one is not used by any profile in the list; with
        /// few profiles the loop nearly always ends after one draw.
        /// </summary>
        private int CreateNewKey()
        {
            bool found;
            int key;
            do
            {
                found = false;
                key = _random.Next();
                foreach (OutputProfileViewModel vm in _profileList)
                {
                    if (key == vm.Key)
                    {
                        found = true;
                        break;
                    }
                }
            }
            while (found);

            return key;
        }
        #endregion
    }
}
