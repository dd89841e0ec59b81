/*
 * Registers the import views and view models with the container, then in post-initialization
 * registers ImportModel as a single shared instance under itself, IImportModel and
 * IFileImportList. At start-up it resolves the import configuration and the model, so the model
 * exists before any import is requested.
 */
using System;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    [FenterixModule(ModuleName = "DirectoryMonitoring.NestedImport")]
    public class ImportPresentationModule : FenterixModuleBase
    {
        /// <summary>
        /// Pack URI for this module's resource dictionary, exposed through
        /// ModuleResourceDictionaryUri.
        /// </summary>
        private Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.DirectoryMonitoringModule;component/InteractiveFileImport/Resources/ModuleResourceDictionary.xaml");

        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        public override void OnInitialization(IFenterixContainer container)
        {
            container.Register<IImportView, ImportView>();
            container.Register<IImportViewModel, ImportViewModel>();
            container.Register<ISelectFilesView, SelectFilesView>();
            container.Register<ISelectFilesViewModel, SelectFilesViewModel>();
            // Only the file-selection model is registered as a single shared instance here.
            container.RegisterSingletonInstance<ISelectFilesModel, SelectFilesModel>();
        }

        public override void OnPostInitialization(IFenterixContainer container)
        {
            // One ImportModel instance serves both interfaces, so items offered through
            // IFileImportList reach the same session state that the import view uses.
            container.RegisterAndResolveSingletonInstance(typeof(ImportModel), typeof(IImportModel), typeof(IFileImportList));
        }

        public override void OnStartUp(IFenterixContainer container)
        {
            // The resolved instances are discarded; resolving only makes sure they are created at
            // start-up.
            container.Resolve<ImportConfiguration>();
            container.Resolve<IImportModel>();
        }
    }
}
