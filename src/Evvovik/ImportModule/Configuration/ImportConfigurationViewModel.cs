/*
 * Exposes the import options as bindable properties that read and write straight through the
 * model's ConfigImportOptions, so no copy is kept here. Each setter marks the model's Content as
 * modified so the settings host can save it. RaiseOptionsChanged re-announces both options after
 * the model swaps in a reloaded instance.
 */
using VelnoLin.Presentation.Common;

namespace Evvovik.ImportModule.Configuration
{
    public class ImportConfigurationViewModel : ViewModelBase
    {
        private ImportConfigurationModel _importConfigurationModel;
        private string _globalInfoString;

        public ImportConfigurationViewModel(ImportConfigurationModel importConfigurationModel)
        {
            _importConfigurationModel = importConfigurationModel;
        }

        public bool ImportDuplicates
        {
            get { return _importConfigurationModel.ConfigImportOptions.ImportDuplicates; }
            set
            {
                _importConfigurationModel.ConfigImportOptions.ImportDuplicates = value;
                // Set on every assignment, even when the new value equals the old one.
                _importConfigurationModel.Content.IsModified = true;
                RaisePropertyChanged(() => ImportDuplicates);
            }
        }

        public bool DeleteFiles
        {
            get { return _importConfigurationModel.ConfigImportOptions.DeleteFiles; }
            set
            {
                _importConfigurationModel.ConfigImportOptions.DeleteFiles = value;
                _importConfigurationModel.Content.IsModified = true;
                RaisePropertyChanged(() => DeleteFiles);
            }
        }

        /// <summary>
        /// Called by the model after it reloads the configuration, so the bound page shows the
        /// reloaded options.
        /// </summary>
        public void RaiseOptionsChanged()
        {
            RaisePropertyChanged(() => ImportDuplicates);
            RaisePropertyChanged(() => DeleteFiles);
        }

        public string GlobalErrorString
        {
            get
            {
                // Constant: the page never reports an error, and no change notification is ever
                // raised for this property.
                return string.Empty;
            }
        }

        public string GlobalInfoString
        {
            // Independent of the options. It is a plain notified field that nothing in the model
            // sets.
            get { return (_globalInfoString); }
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged(() => GlobalInfoString);
            }
        }
    }
}
