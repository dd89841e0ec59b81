/*
 * Represents surface media as a MediaBaseModel and hands every injected service to the base
 * constructor, reordered to match the base's parameter order. Beyond the base behaviour, it only
 * starts with no acquisition info source and reports that no codec is required.
 */
using System.Windows;
using System.Windows.Interop;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Logging;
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
    /// A SurfaceModel is amodel, for MediaType Surface, and therefore
    /// internally holds a Surface-MediaBaseStore.
    /// </summary>
    public class SurfaceModel : MediaBaseModel, ISurfaceModel
    {
        #region constructors

        /// <inheritdoc />
        public SurfaceModel(IFenterixContainer container, ILocker locker, IOrderManager orderManagementFacade, IFindingDataService findingDataService, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, ILoaderSaverLocator loaderSaverLocator, INamespaceRepository namespaceRepository, ILoggerService loggerService, IRenderService renderService) : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
            // The base constructor has already run at this point, so any acquisition info source
            // it set is overwritten here and a new surface model always starts with none.
            AcquisitionInfoSource = null;
        }

        #endregion

        #region public overrides / implements  

        /// <inheritdoc />
        protected override bool CodecRequired => false;

        #endregion
    }
}
