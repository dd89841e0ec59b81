/*
 * Exposes one platform metadata namespace through the API's INamespaceFacade. It loads and stores
 * typed metadata objects attached to a target Guid, with T naming the kind of object the metadata
 * belongs to.
 */
using System;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  class NamespaceFacade : INamespaceFacade
  {
    private readonly INamespace _namespace;

    public NamespaceFacade(INamespace @namespace)
    {
      _namespace = @namespace;
    }


    public TTypedMetadata TryLoadMetadataFor<T, TTypedMetadata>(Guid targetGuid) where T : class where TTypedMetadata : class, new()
    {
      return _namespace.TryLoadMetadataFor<T, TTypedMetadata>(targetGuid);
    }

    public void StoreMetadataFor<T, TTypedMetadata>(Guid targetGuid, TTypedMetadata metadata) where T : class where TTypedMetadata : class, new()
    {
      // The platform overload takes the metadata first and the target type as a Type value, so the
      // generic T becomes typeof(T) here.
      _namespace.StoreMetadataFor(metadata, typeof(T), targetGuid);
    }
  }
}
