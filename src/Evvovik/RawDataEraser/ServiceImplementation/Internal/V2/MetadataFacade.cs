/*
 * Wraps the platform key-value store so that metadata streams can be loaded, saved, deleted or
 * tested for existence by anchor Guid, namespace and path. Every public method first validates
 * these three keys through Assert, which throws before the store is touched. HasMetadata is built
 * on TryLoadMetadata rather than on a separate store call.
 */
using System;
using System.IO;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  class MetadataFacade : IMetadataFacade
  {
    private IKeyValueStore _keyValueStore;

    public MetadataFacade(IKeyValueStore keyValueStore)
    {
      _keyValueStore = keyValueStore;
    }

    public Stream TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
    {
      Assert(anchorGuid, metadataNamespace, metadataPath);
      // The returned stream, if any, belongs to the caller, who must dispose it.
      return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath); 
    }

    public void SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath, Stream stream)
    {
      Assert(anchorGuid, metadataNamespace, metadataPath);
      // The caller keeps ownership of the stream passed in.
      _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath,stream);
    }

    public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
    {
      Assert(anchorGuid, metadataNamespace, metadataPath);
      // Existence is tested by actually loading the entry, and a null stream counts as absent.
      var stream = TryLoadMetadata(anchorGuid, metadataNamespace, metadataPath);
      if (stream == null)
      {
        return false;
      }

      // The stream is opened only for the existence test, so it is disposed at once.
      stream.Dispose();
      return true;
    }

    public void DeleteMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
    {
      Assert(anchorGuid, metadataNamespace, metadataPath);
      _keyValueStore.Delete(anchorGuid, metadataNamespace, metadataPath);
    }

    /// <summary>
    /// Throws a plain Exception rather than an ArgumentException, so callers catching argument
    /// errors specifically will not catch these.
    /// </summary>
    private static void Assert(Guid anchorGuid, string metadataNamespace, string metadataPath)
    {
      
      // Rejects the default Guid value.
      if (anchorGuid.Equals(default(Guid)))
      {
        throw new Exception("anchorGuid must not be empty.");
      }
      // IsNullOrWhiteSpace rejects null, empty and blank strings alike, for example a namespace of
      // three spaces.
      if (string.IsNullOrWhiteSpace(metadataNamespace))
      {
        throw new Exception("metadataNamespace is not given.");
      }
      
      if (string.IsNullOrWhiteSpace(metadataPath))
      {
        throw new Exception("metadataPath is not given.");
      }

    }
  }
}
