/*
 * Builds the import settings page and ties it to station-specific storage. The constructor creates
 * the view model, which holds a reference back to this model, and the view bound to it. It wraps
 * them in a Content whose three callbacks build the page, save and reload, and registers that
 * Content as a category of a settings section. ConfigImportOptions is the one object the view
 * model reads and writes through. It must be loaded before those properties are read, which is why
 * the constructor loads last.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Settings;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.ImportModule.Configuration
{
    public class ImportConfigurationModel
    {
        /// <summary>
        /// Station-specific configuration store that LoadConfiguration reads from and
        /// SaveConfiguration writes to.
        /// </summary>
        private IFenterixCategorizedConfiguration _fenterixConfiguration;
        private ImportConfigurationView _importConfigurationViewRaw;
        private ImportConfigurationViewModel _importConfigurationViewModel;

        /// <summary>
        /// Handed to the settings section. The view model sets IsModified on it whenever an option
        /// changes.
        /// </summary>
        public IContent Content { get; private set; }

        /// <summary>
        /// Null until the first LoadConfiguration. Each reload replaces the instance rather than
        /// updating it.
        /// </summary>
        public ImportConfiguration ConfigImportOptions { get; private set; }

        public ImportConfigurationModel(ISettingsManager settingsManager, IFenterixCategorizedConfiguration fenterixConfiguration,
            ILayoutManager layoutManager)
        {
            _fenterixConfiguration = fenterixConfiguration;

            var section = settingsManager.GetSection("UiWorkspaceSelect_Exposure");
            // The view model must exist before LoadConfiguration runs, because loading calls
            // RaiseOptionsChanged on it.
            var importViewModel = CreateImportConfigutationViewModel();
            _importConfigurationViewModel = importViewModel;
            _importConfigurationViewRaw = CreateImportConfigurationView(importViewModel);

            // The settings argument of the save and load callbacks is ignored. Both go straight to
            // the station-specific store.
            Content = new Content(() => { return CreateLayoutableView(layoutManager); },
                (settings) => { SaveConfiguration(); },
                (settings) => { LoadConfiguration(); });
            section.AddCategory("ImportCategory", Resources.Properties.Resources.ImportCategoryName, 10, Content);
            // Runs after all fields are set, so the view model it notifies is already assigned.
            LoadConfiguration();
        }

        private ImportConfigurationView CreateImportConfigurationView(ImportConfigurationViewModel importViewModel)
        {
            return new ImportConfigurationView(importViewModel);
        }

        private ImportConfigurationViewModel CreateImportConfigutationViewModel()
        {
            return new ImportConfigurationViewModel(this);
        }

        /// <summary>
        /// The view is created once in the constructor. Each call wraps that same instance in a new
        /// LayoutableView and registers help for it.
        /// </summary>
        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            var customView = new LayoutableView(_importConfigurationViewRaw, VelnoLin.Tools.Context.ContextCategory.SettingsConfig);
            customView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename,
                Evvovik.ImportModule.Resources.Properties.Resources.HelpTitle);
            
            return customView.View;
        }

        private void LoadConfiguration()
        {
            // Reloading replaces the object, and the view model always reads through the model; it
            // is told of the new instance, so the page shows the reloaded values.
            ConfigImportOptions = _fenterixConfiguration.LoadStationSpecificConfigurationFor<ImportConfiguration>(); 
            _importConfigurationViewModel.RaiseOptionsChanged();
        }

        private void SaveConfiguration()
        {
            // Stores the current instance as it stands, including every change the view model
            // wrote into it since the last load.
            _fenterixConfiguration.StoreStationSpecificConfigurationFor(ConfigImportOptions);
        }
    }
}
