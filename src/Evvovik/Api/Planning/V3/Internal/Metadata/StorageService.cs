/*
 * Key-value storage attached to a media item. It forwards loads, saves and deletes to a key-value
 * store under the media's GUID and one fixed prefix. Keys are listed by asking the external
 * metadata repository for the media's key-value sub-paths and taking each file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools.Extensions;
using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.Other;

namespace Evvovik.Api.Planning.V3.Internal.Metadata
{
    /// <inheritdoc /> 
    internal class StorageService : IStorageService
    {
        /// <summary>
        /// Every call passes this prefix, so all keys written here share one namespace in the
        /// store.
        /// </summary>
        private const string KeyValueStorePrefix = "Evvovik.Api.Planning";
        private readonly IKeyValueStore _keyValueStore;
        private readonly IExternalMetadataRepository _externalMetadataRepository;

        /// <summary>
        /// Initializes a new instance of the StorageService class.
        /// </summary>
        public StorageService(IKeyValueStore keyValueStore, IExternalMetadataRepository externalMetadataRepository)
        {
            _keyValueStore = keyValueStore;
            _externalMetadataRepository = externalMetadataRepository;
        }

        /// <inheritdoc />
        public Stream TryLoadStream(MediaInfo anchorMedia, string key)
        {
            // What is returned for a missing key is whatever the store's TryLoad returns.
            return _keyValueStore.TryLoad(anchorMedia.Guid, KeyValueStorePrefix, key);
        }

        /// <inheritdoc />
        public T TryLoad<T>(MediaInfo anchorMedia, string key) where T : class, new()
        {
            return _keyValueStore.TryLoad<T>(anchorMedia.Guid, KeyValueStorePrefix, key);
        }

        /// <inheritdoc />
        public void SaveStream(MediaInfo anchorMedia, string key, Stream stream)
        {
            _keyValueStore.Save(anchorMedia.Guid, KeyValueStorePrefix, key, stream);
        }

        /// <inheritdoc />
        public void Save<T>(MediaInfo anchorMedia, string key, T value) where T : class, new()
        {
            _keyValueStore.Save(anchorMedia.Guid, KeyValueStorePrefix, key, value);
        }

        /// <inheritdoc />
        public void Delete(MediaInfo anchorMedia, string key)
        {
            _keyValueStore.Delete(anchorMedia.Guid, KeyValueStorePrefix, key);
        }

        /// <inheritdoc />
        public IEnumerable<string> GetKeysFor(MediaInfo anchorMedia)
        {
            // Only the last path segment of each sub-path is kept, so a sub-path "a/b/key" yields
            // "key". The list is built eagerly before it is returned.
            return _externalMetadataRepository
                .FindSubPathsForTargets(anchorMedia.Guid.AsArray(), MetadataSystem.KeyValueStore)
                .Select(Path.GetFileName)
                .ToList(); // Don't return a lazy sequence. that would lead to confusion when using it.
        }
    }
}
