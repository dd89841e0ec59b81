/*
 * Adds no state or behaviour of its own to MediaBaseModel. It exists as a separate type that is
 * built from the same nine dependencies. All loading, saving, locking and rendering comes from the
 * base class.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Tools.Extensions.Mixins;

    public class CadCamModel : MediaBaseModel
    {
        /// <summary>
        /// The parameters come in a different order from the base constructor. They are passed on
        /// in the base order, so a new dependency must be added both here and in the base call.
        /// </summary>
        public CadCamModel(
            IFenterixContainer container,
            ILocker locker,
            IOrderManager orderManagementFacade,
            IFindingDataService findingDataService,
            ILoaderSaverLocator loaderSaverLocator,
            ILoggerService loggerService,
            IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
            INamespaceRepository namespaceRepository,
            IRenderService renderService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }
    }
}
