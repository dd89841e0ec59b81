/*
 * Wraps an inner namespace as the API namespace, whose one job is creating typed metadata
 * gateways. The chunk service given here is passed to each gateway so it can load binary streams.
 */
using System;
using Evvovik.Api.Common.V2.Metadata;
using INamespaceInnerType = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespace;
using VelnoLin.Data.Services.Contracts.Base;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    class NamespaceAdapter : INamespace
    {
        private readonly INamespaceInnerType _inner;
        private readonly IChunkService _chunkService;

        public NamespaceAdapter(INamespaceInnerType inner, IChunkService chunkService)
        {
            _inner = inner;
            _chunkService = chunkService;
        }

        public IMetadataGateway<TAnchor, TMetadata> CreateGateway<TAnchor, TMetadata>(Func<TAnchor, Guid> getId, bool containsBinaryData = false) where TAnchor : class where TMetadata : class, new()
        {
            // The inner namespace is cast to the concrete namespace type that the gateway works
            // with. Any other implementation throws InvalidCastException here.
            return new MetadataGateway<TAnchor, TMetadata>(_chunkService, (VelnoLin.Business.Model.ExternalMetaData.Namespace.Namespace)_inner, getId, containsBinaryData);
        }
    }
}
