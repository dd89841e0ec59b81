/*
 * Registers the import services with the container during pre-initialization. Once initialization
 * runs, it resolves MediaImportListener so that its singleton is created at startup.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.Import
{
	[FenterixModule(ModuleName = "Business.Import")]
	public class ImportModule : FenterixModuleBase
	{
		public override void OnPreInitialization(IFenterixContainer container)
		{
			container.Register<IMediaImportItemProcessor, MediaImportItemProcessor>();
			container.Register<Contracts.IDuplicateChecker, DuplicateChecker>();
			container.RegisterSingletonInstance<MediaImportListener>();
			container.RegisterSingletonInstance<ModelImportFactories>();
			container.RegisterSingletonInstance<IModelImportFactories, ModelImportFactories>();
			container.RegisterSingletonInstance<ISafeModelImporters, SafeModelImporters>();
			container.RegisterSingletonInstance<ImportContractsChecker>();
			// ImportWorker is passed in a single call together with both the public and the
			// internal worker interface.
			container.RegisterAndResolveSingletonInstance(typeof(ImportWorker), typeof(Contracts.IImportWorker), typeof(Contracts.IImportWorkerInternal));
		}

		public override void OnInitialization(IFenterixContainer container)
		{
			// Resolving here rather than during pre-initialization waits until every registration
			// above is in place.
			container.Resolve<MediaImportListener>();
		}
	}
}
