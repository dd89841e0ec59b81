using System;
using Evvovik.Api.Common.V1.Metadata;
using INamespaceBuilderInnerType = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceBuilder;

namespace Evvovik.Api.Common.V1.Internal.Metadata
{
    class NamespaceBuilderAdapter : INamespaceBuilder
    {
        private readonly INamespaceBuilderInnerType _inner;

        public NamespaceBuilderAdapter(VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceBuilder inner)
        {
            _inner = inner;
        }

        /// <summary>
        /// Forwards to the Type-based overload; the new() constraint only applies to callers who
        /// use the generic form.
        /// </summary>
        public INamespaceBuilder DefineTypedMetadata<TTarget, TTypedMetadata>(string targetKey, string metadataKey) where TTypedMetadata : new()
        {
            return DefineTypedMetadata(typeof(TTarget), typeof(TTypedMetadata), targetKey, metadataKey);
        }

        public INamespaceBuilder DefineTypedMetadata(Type targetType, Type metadataType, string targetKey, string metadataKey)
        {
            // The inner builder returns a builder, which is wrapped again so that calls can be
            // chained through the API interface.
            return new NamespaceBuilderAdapter(_inner.DefineTypedMetadata(targetType, metadataType, targetKey, metadataKey));
        }
    }
}
