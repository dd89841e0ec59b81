/*
 * Keeps values for an anchor GUID as chunks in an injected chunk service, each at a path built
 * from a fixed root, the GUID, a namespace and a key. Every public method first checks the
 * namespace and key, then builds the path with GetPath, and only then calls the chunk service. The
 * typed overloads turn values to and from XML with XmlSerializer, writing through a MemoryStream
 * and reading from the loaded stream. Loads and deletes ask Exists first, so a missing entry gives
 * null or does nothing. Each synchronous method has an async twin that follows the same steps.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Business.Model.ExternalMetaData.KeyValue
{
    /// <inheritdoc />
    public class KeyValueStore : IKeyValueStore
    {
        /// <summary>
        /// The root path of any key-value data used in a site's file system.
        /// </summary>
        public const string RootPath = "Metadata.KeyValueStore";

        /// <summary>
        /// The only state the class keeps. Every path handed to it is relative to RootPath, so
        /// which store is used depends on how this service was configured.
        /// </summary>
        private readonly IChunkService _chunkService;

        /// <summary>
        /// Creates a new instance of <see cref="KeyValueStore"/>.
        /// </summary>
        /// <param name="chunkService">Metadata chunk store. Configured to point at site's metadata chunk store if available, otherwise the device's emergency metadata chunk store will be used.</param>
        public KeyValueStore(IChunkService chunkService)
        {
            _chunkService = chunkService;
        }

        /// <inheritdoc />
        public Stream TryLoad(Guid anchorGuid, string @namespace, string key)
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            // A missing entry returns null without calling Load. A found stream is returned
            // undisposed, so the caller must dispose it.
            if (!_chunkService.Exists(path))
                return null;

            return _chunkService.Load(path);
        }

        /// <inheritdoc />
        public T TryLoad<T>(Guid anchorGuid, string @namespace, string key) where T : class, new()
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            // T is constrained to a class, so default(T) is null for a missing entry.
            if (!_chunkService.Exists(path))
                return default(T);

            // The loaded stream is disposed as soon as deserialization finishes, whether it
            // succeeds or throws.
            using (var stream = _chunkService.Load(path))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
            
        }

        /// <inheritdoc />
        public void Save(Guid anchorGuid, string @namespace, string key, Stream stream)
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            _chunkService.Save(path, stream);
        }

        /// <inheritdoc />
        public void Save<T>(Guid anchorGuid, string @namespace, string key, T value) where T : class, new()
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            using (var stream = new MemoryStream())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                serializer.Serialize(stream, value);

                // Serialize leaves the position at the end of the written XML. Rewinding lets a
                // chunk service that reads from the current position get the whole document
                // instead of zero bytes.
                stream.Position = 0;
                _chunkService.Save(path, stream);
            }
        }

        /// <inheritdoc />
        public void Delete(Guid anchorGuid, string @namespace, string key)
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            // Deleting a key that does not exist does nothing and does not throw.
            if (_chunkService.Exists(path))
                _chunkService.Delete(path);
        }

        /// <inheritdoc />
        public async Task<Stream> TryLoadAsync(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken)
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            // ConfigureAwait(false) is used on every await here, so the method does not resume on
            // a captured synchronization context.
            if (!await _chunkService.ExistsAsync(path, cancellationToken).ConfigureAwait(false))
                return null;

            return await _chunkService.LoadAsync(path, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<T> TryLoadAsync<T>(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken) where T : class, new()
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            if (!await _chunkService.ExistsAsync(path, cancellationToken).ConfigureAwait(false))
                return default(T);

            using (var stream = await _chunkService.LoadAsync(path, cancellationToken).ConfigureAwait(false))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
                
        }

        /// <inheritdoc />
        public async Task SaveAsync(Guid anchorGuid, string @namespace, string key, Stream stream, CancellationToken cancellationToken)
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            await _chunkService.SaveAsync(path, stream, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task SaveAsync<T>(Guid anchorGuid, string @namespace, string key, T value, CancellationToken cancellationToken) where T : class, new()
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            using (var stream = new MemoryStream())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                serializer.Serialize(stream, value);

                // Same rewind as the synchronous Save<T>, done before the stream is handed over.
                stream.Position = 0;
                await _chunkService.SaveAsync(path, stream, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task DeleteAsync(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken)
        {
            AssertNamespaceAndKey(@namespace, key);

            var path = GetPath(anchorGuid, @namespace, key);

            if (await _chunkService.ExistsAsync(path, cancellationToken).ConfigureAwait(false))
                await _chunkService.DeleteAsync(path, cancellationToken).ConfigureAwait(false);
        }


        private static string GetPath(Guid anchorGuid, object @namespace, object key)
        {
            // The first four characters of the GUID form a bucket folder. For example, anchor
            // 1b4e28ba-2fa1-11d2-883f-0016d3cca427, namespace "ns" and key "k" give
            // Metadata.KeyValueStore\1b4e\1b4e28ba-2fa1-11d2-883f-0016d3cca427\ns\k, using the
            // platform's directory separator.
            return Path.Combine(RootPath, anchorGuid.ToString("D").Substring(0, 4), anchorGuid.ToString("D"), (string)@namespace, (string)key);
        }

        /// <summary>
        /// The namespace is checked before the key, so when both are bad, the namespace error is
        /// the one thrown.
        /// </summary>
        private static void AssertNamespaceAndKey(object @namespace, object key)
        {
            AssertNamespaceIsInCorrectFormat(@namespace);
            AssertKeyIsInCorrectFormat(key);
        }

        private static void AssertNamespaceIsInCorrectFormat(object @namespace)
        {
            AssertValueIsInCorrectFormat(@namespace, "Namespace");
            // The namespace may not contain a backslash anywhere. The key is only barred from a
            // backslash at its ends, so a key such as "a\b" can add nested folders under a single
            // namespace folder.
            if (((string)@namespace).Contains("\\"))
                throw new Exception("Namespace must not contain '\\'");
        }

        private static void AssertKeyIsInCorrectFormat(object key)
        {
            AssertValueIsInCorrectFormat(key, "Key");
        }

        private static void AssertValueIsInCorrectFormat(object value, object parameterName)
        {
            // Rejects null, empty and whitespace-only values. The parameter is typed object, so a
            // non-string argument would fail at this cast.
            if (string.IsNullOrWhiteSpace((string)value))
                throw new Exception($"{parameterName} must not be empty.");

            if (((string)value).IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                throw new Exception($"{parameterName} contains illegal characters: {value}");

            // A rooted segment would make Path.Combine drop everything before it, moving the entry
            // outside RootPath. For example, "C:\x" or "\x" is refused here.
            if (Path.IsPathRooted(((string)value).Trim()))
                throw new Exception($"{parameterName} must not be a rooted path: {value}");
            // Remove this restriction if this method is ever used to store values outside the metadata store.
            // It is not possible to know the store path of an arbitrary file.

            if (((string)value).Trim().StartsWith(@"\"))
                throw new Exception($"{parameterName} must not start with '\\'");

            // The value is trimmed first, so a trailing backslash followed only by spaces is also
            // refused.
            if (((string)value).Trim().EndsWith(@"\"))
                throw new Exception($"{parameterName} must not end with '\\'");

            // ".." is refused anywhere in the value, so a segment cannot climb out of its anchor
            // folder. This also rejects harmless names such as "a..b".
            if (((string)value).Contains(@".."))
                throw new Exception($"{parameterName} must not contain '..'");
        }
    }
}
