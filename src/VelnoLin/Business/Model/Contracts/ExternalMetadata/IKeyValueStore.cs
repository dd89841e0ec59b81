using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Every call is scoped by the anchor Guid, then the namespace, then the key. The same key
    /// under a different anchor or namespace is a separate entry.
    /// </summary>
    public interface IKeyValueStore
    {
        /// <summary>
        /// Deletes the value stored under the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Task</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        Task DeleteAsync(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken = default);

        /// <summary>
        /// Stores a value under the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="stream">[D]A stream containing the value to store</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Task</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        Task SaveAsync(Guid anchorGuid, string @namespace, string key, Stream stream, CancellationToken cancellationToken = default);

        /// <summary>
        /// Stores a value under the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="value">[D]The value to store</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Task</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        Task SaveAsync<T>(Guid anchorGuid, string @namespace, string key, T value, CancellationToken cancellationToken = default) where T : class, new();

        /// <summary>
        /// Tries to load a stream by its key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Returns either the stream referenced by the <paramref name="key"/> or <see langword="null"/> if the key is unknown.</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        Task<Stream> TryLoadAsync(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken = default);

        /// <summary>
        /// Tries to load typed metadata by the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="cancellationToken">[O]A CancellationToken to cancel processing</param>
        /// <returns>Returns either the typed metadata referenced by the <paramref name="key"/> or <see langword="null"/> if the key is unknown.</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        Task<T> TryLoadAsync<T>(Guid anchorGuid, string @namespace, string key, CancellationToken cancellationToken = default) where T : class, new();

        /// <summary>
        /// Deletes the value stored under the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <exception cref="Fenterix4Exception"></exception>
        void Delete(Guid anchorGuid, string @namespace, string key);

        /// <summary>
        /// Stores a value under the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="stream">[D]A stream containing the value to store</param>
        /// <exception cref="Fenterix4Exception"></exception>
        void Save(Guid anchorGuid, string @namespace, string key, Stream stream);

        /// <summary>
        /// Stores a value under the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <param name="value">[D]The value to store</param>
        /// <exception cref="Fenterix4Exception"></exception>
        void Save<T>(Guid anchorGuid, string @namespace, string key, T value) where T : class, new();

        /// <summary>
        /// Tries to load a stream by its key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <returns>Returns either the stream referenced by the <paramref name="key"/> or <see langword="null"/> if the key is unknown.</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        Stream TryLoad(Guid anchorGuid, string @namespace, string key);

        /// <summary>
        /// Tries to load typed metadata by the given key.
        /// </summary>
        /// <param name="anchorGuid">[D]The system anchor</param>
        /// <param name="namespace">[D]Namespace for storing the key value metadata</param>
        /// <param name="key">[D]The key for the key value storage</param>
        /// <returns>Returns either the typed metadata referenced by the <paramref name="key"/> or <see langword="null"/> if the key is unknown.</returns>
        /// <exception cref="Fenterix4Exception"></exception>
        T TryLoad<T>(Guid anchorGuid, string @namespace, string key) where T : class, new();
    }
}
