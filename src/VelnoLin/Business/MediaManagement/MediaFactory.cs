/*
 * Creates a media model by fetching a descriptor by logical name, wrapping it in a MediaBaseDto,
 * resolving the requested type from the container and attaching the DTO to the resolved instance.
 */
namespace VelnoLin.Business.MediaManagement
{
    using Contracts;
    using Contracts.MediaBase;
    using Data.Dto;
    using Data.MediaManagement.Contracts;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Tools.Extensions.Container.Contracts;

    public sealed class MediaFactory : IMediaFactory
    {
        public MediaFactory(
            IMediaBaseDescriptorDataService mediaBaseDescriptorDataService,
            IFenterixContainer container)
        {
            _container = container;
            _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
        }

        public TMediaModelType CreateMediaModel<TMediaModelType>(string descriptorLogicalName) where TMediaModelType : class, IMediaBaseModel
        {
            // The name is checked for null before the descriptor lookup.
            Assertion.NotNull(descriptorLogicalName, () => descriptorLogicalName);
            var mediaBaseDto = new MediaBaseDto(_mediaBaseDescriptorDataService.GetByLogicalName(descriptorLogicalName));
            // The resolved type must also implement IMediaBaseModelInternal; otherwise the cast on
            // the next line throws InvalidCastException.
            var result = _container.Resolve<TMediaModelType>();
            ((IMediaBaseModelInternal)result).AttachMediaBase(mediaBaseDto);
            return result;
        }

        private readonly IFenterixContainer _container;
        private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;
    }
}
