using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Data.FindingManagement.Contracts;
using System;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    /// <summary>
    /// Host media model that carries an arbitrary payload object in place of host-format data. It
    /// is registered by logical name for each custom media type.
    /// </summary>
    internal class WrappingMediaBaseModel : MediaBaseModel, IExtensionMediaModel
    {
        public WrappingMediaBaseModel
        (
            IFenterixContainer container,
            ILocker locker,
            ILoggerService loggerService,
            ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade,
            IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal,
            INamespaceRepository namespaceRepository,
            IRenderService renderService,
            IFindingDataService findingDataService
        ) 
        : base( container,
                locker,
                loggerService,
                loaderSaverLocator,
                orderManagementFacade,
                mediaBaseDescriptorFactoryInternal,
                namespaceRepository,
                renderService,
                findingDataService)
        { }



        /// <summary>
        /// Sets identity and file format from the foreign data; the payload is stored as given,
        /// with no check or conversion.
        /// </summary>
        public void Import(Guid guid, string fileFormatClass, string fileExtension, object payload)
        {
            MediaBase.Guid    = guid;
            FileType          = fileFormatClass;
            DataFileExtension = fileExtension;
            Payload           = payload;
        }

        public object Payload { get; set; }


        /// <summary>
        /// Always true, so updates to this model's data are never refused.
        /// </summary>
        protected bool IsAllowedToUpdateData => true;
    }
}
