/*
 * Builds a media model locally: the descriptor named by the caller is fetched through the
 * descriptor data service, wrapped in a new MediaBaseDto, and attached to a model instance
 * resolved from the container. Both dependencies are set once in the constructor and used on every
 * call.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Resources;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System.Linq.Expressions;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// <inheritdoc cref="IMediaFactory"/>
    /// </summary>
    public sealed class StandaloneMediaFactory : IMediaFactory
    {
        private readonly IFenterixContainer _container;
        private readonly IMediaBaseDescriptorDataService _mediaBaseDescriptorDataService;

        public StandaloneMediaFactory(IMediaBaseDescriptorDataService mediaBaseDescriptorDataService, IFenterixContainer container) {
            _container = container;
            _mediaBaseDescriptorDataService = mediaBaseDescriptorDataService;
        }

        /// <summary>
        /// <inheritdoc cref="IMediaFactory.CreateMediaModel{TMediaModelType}"/>
        /// </summary>
        /// <typeparam name="TMediaModelType"></typeparam>
        /// <param name="descriptorLogicalName"></param>
        /// <returns></returns>
        public TMediaModelType CreateMediaModel<TMediaModelType>(string descriptorLogicalName) where TMediaModelType : class, IMediaBaseModel {
            // The logical name must be non-null before it is used for the descriptor lookup.
            Assertion.NotNull(descriptorLogicalName, () => descriptorLogicalName);

                       
            var media = new MediaBaseDto(_mediaBaseDescriptorDataService.GetByLogicalName(descriptorLogicalName));
            // The resolved model is cast to IMediaBaseModelInternal on the next line, so a
            // resolved type that lacks that interface throws InvalidCastException there.
            var baseModel = _container.Resolve<TMediaModelType>();
            ((IMediaBaseModelInternal)baseModel).AttachMediaBase(media);
            return baseModel;
        }
    }
}
