/*
 * Exposes one inner namespace repository as both the API namespace locator and the API namespace
 * definer. Each call casts the inner object to the inner definer or locator interface and wraps
 * any result in an adapter.
 */
using INamespaceDefinerInnerType = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceDefiner;
using INamespaceLocatorInnerType = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceLocator;
using INamespaceRepositoryInnerType = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository;
using Evvovik.Api.Common.V2.Metadata;
using VelnoLin.Data.Services.Contracts.Base;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    class NamespaceRepositoryAdapter : INamespaceLocator, INamespaceDefiner
    {
        private readonly INamespaceRepositoryInnerType _inner;
        private readonly IChunkService _chunkService;

        public NamespaceRepositoryAdapter(VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceRepository inner, IChunkService chunkService)
        {
            _inner = inner;
            _chunkService = chunkService;
        }

        public INamespaceBuilder DefineNamespaceFor(string name)
        {
            // Returns a builder adapter so that typed metadata definitions can be chained for the
            // new namespace.
            return new NamespaceBuilderAdapter(((INamespaceDefinerInnerType)_inner).DefineNamespaceFor(name));
        }

        public bool NamespaceIsDefinedFor(string name)
        {
            return ((INamespaceDefinerInnerType)_inner).NamespaceIsDefinedFor(name);
        }

        public INamespace GetNamespaceFor(string name)
        {
            // The chunk service is passed on so that gateways created from this namespace can load
            // binary streams.
            return new NamespaceAdapter(((INamespaceLocatorInnerType)_inner).GetNamespaceFor(name), _chunkService);
        }
    }
}
