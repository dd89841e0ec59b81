using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Data.FindingManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A model for not supported extensions.
    /// ( to handled media extension out of scope).
    /// </summary>
    public class UnsupportedExtensionMediaModel : MediaBaseModel, IExtensionMediaModel
    {
        #region constructors

        /// <inheritdoc />
        public UnsupportedExtensionMediaModel(IFenterixContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator, 
                                              IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository, 
                                              IRenderService renderService, IFindingDataService findingDataService) 
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        #endregion

        #region public override / implement

        /// <inheritdoc />
        protected override bool CodecRequired => false;

        #endregion
    }
}
