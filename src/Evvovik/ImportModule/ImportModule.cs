/*
 * Hooks the import feature into the host's module lifecycle. Pre-initialization registers the
 * configuration, file selection, workflow and import controller types in the container.
 * Initialization resolves the import controller into a field and registers an import device.
 * Start-up forces a few resolutions and subscribes to the drag-and-drop and start-import events.
 * Post-initialization also exposes the controller as the file import list, adapts the main window
 * to it, and registers a command-line handler. Both event handlers read the controller field, so
 * they need initialization to have run before either event fires.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.Business.Import.Utils;
using Evvovik.ImportModule.Configuration;
using Evvovik.ImportModule.Device;
using Evvovik.ImportModule.Helper;
using Evvovik.ImportModule.InternalWorkflow;
using Evvovik.ImportModule.SelectFiles;
using Evvovik.ImportModule.Utils;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using ToggleSwitch;

namespace Evvovik.ImportModule
{
    [FenterixModule(ModuleName = "ImportModule")]
    public class ImportModule : FenterixModuleBase
    {
        #region Fields

        /// <summary>
        /// Assigned only in OnInitialization; OnRaiseStartImportRequest and SetDragAndDropBehavior
        /// both dereference it without a null check.
        /// </summary>
        private ImportController _importController;

        #endregion

        #region Properties

        /// <summary>
        /// Pack URI that points at a XAML resource dictionary compiled into this module's own
        /// assembly.
        /// </summary>
        public override Uri ModuleResourceDictionaryUri =>
            new Uri("pack://application:,,,/Evvovik.ImportModule;component/Resources/ModuleResourceDictionary.xaml");

        #endregion

        #region Methods

        public override void OnPreInitialization(IFenterixContainer container)
        {
            container.RegisterSingletonInstance<ImportConfigurationModel>();

            container.Register<IFileSelectionValidator, FileSelectionValidator>();
            container.RegisterSingletonInstance<ISelectFilesModel, SelectFilesModel>();

            container.RegisterSingletonInstance<IInternalWorkflowHandler, InternalWorkflowHandler>();

            container.Register<IExporterLocator>();
            container.Register<IStreamProvider>();

            container.RegisterSingletonInstance<FileImportHelper>();
            container.RegisterSingletonInstance<ImportController>();
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            //can't be resolved in pre-initialisation!
            container.Resolve<IInternalWorkflowHandler>();
            container.Resolve<ImportConfigurationModel>();

            //just to make sure the assembly finds this special presentation component
            //it contains a XAML control which is not referenced in code anywhere
            //if the assembly is not referenced the xaml file in runtime can't find this control
            var referenceToToggleSwitchControl = new HorizontalToggleSwitch();

            IFenterixEventAggregator eventAggregator = container.Resolve<IFenterixEventAggregator>();
            // Both handlers are delivered on the UI thread, so the controller is touched from a
            // single thread.
            eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>().Subscribe(SetDragAndDropBehavior, FenterixThreadOption.UIThread, false);
            eventAggregator.GetEvent<StartImportRequestEvent>().Subscribe(OnRaiseStartImportRequest, FenterixThreadOption.UIThread, false);
        }

        private void OnRaiseStartImportRequest(List<string> filePathList)
        {
            // The extension turns each file path into a stream provider before the controller
            // starts the import.
            _importController.StartImportFromFileDialog(filePathList.BuildStreamProviders());
        }

        private void SetDragAndDropBehavior(bool newState)
        {
            // Forwards the event's flag unchanged, so the controller accepts drops onto the list
            // only while the last published value is true.
            _importController.CanDragDropToList = newState;
        }

        public override void OnInitialization(IFenterixContainer container)
        {
            _importController = container.Resolve<ImportController>();

            IDeviceManager deviceManager = container.Resolve<IDeviceManager>();
            IFenterixEventAggregator eventAggregator = container.Resolve<IFenterixEventAggregator>();

            // The device gets the container and aggregator so it can resolve services and publish
            // events on its own.
            ImportDevice importDevice = new ImportDevice(container, eventAggregator);
            deviceManager.RegisterDevice(importDevice);
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            // Registers ImportController under IFileImportList as well, which the command-line
            // interpreter below resolves.
            container.RegisterAndResolveSingletonInstance(typeof(ImportController), typeof(ImportController), typeof(IFileImportList));

            // Uses the current application's main window, so a window must exist by this stage.
            Application application = Application.Current;

            WpfEnvironmentToImportAdapter.Adapt(application.MainWindow, container.Resolve<ImportController>(), container.Resolve<IConfirmMessageController>());

            ICommandLineHandler commandLineHandler = container.Resolve<ICommandLineHandler>();
            // The "*" key routes command-line arguments as a string list to the interpreter's
            // Execute, which uses the file import list, import worker, logger and aggregator.
            commandLineHandler.RegisterCommand("*", new Action<List<string>>(new CommandLineInterpreter(container.Resolve<IFileImportList>(),container.Resolve<IImportWorker>(), container.Resolve<ILoggerService>(), container.Resolve<IFenterixEventAggregator>()).Execute));
        }

        #endregion
    }
}
