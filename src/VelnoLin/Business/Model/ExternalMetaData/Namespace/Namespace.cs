using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.ExternalMetaData.DataStorage;
using VelnoLin.Business.Model.ExternalMetaData.Metaprogramming;
using VelnoLin.Business.Model.ExternalMetaData.SchemaDefinition;
using VelnoLin.Business.Model.ExternalMetaData.StreamHandling;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// Handler for storing and loading metadata types for samples
    /// </summary>
    public class Namespace : INamespace
    {
        private readonly NamespaceDefinition _definition;
        private readonly IExternalMetadataRepository _externalMetadataRepository;
        private readonly ILogger _logger;
        private readonly IChunkService _chunkService;
        private readonly PathGenerator _pathGenerator;

        public Namespace(NamespaceDefinition definition, IChunkService chunkService, ILoggerService loggerService, IExternalMetadataRepository externalMetadataRepository)
        {
            _definition = definition;
            _chunkService = chunkService;
            _logger = loggerService.GetLogger(typeof(Namespace));
            _externalMetadataRepository = externalMetadataRepository;
            _pathGenerator = new PathGenerator();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<string>> DeleteMetadataForAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken)
        {
            var deletedMetadata = new List<string>();
            var blobPath = GetVirtualPath(targetGuid, targetType, metadataType);
            if (await _chunkService.ExistsAsync(blobPath, cancellationToken).ConfigureAwait(false))
            {
                await _chunkService.DeleteAsync(blobPath, cancellationToken).ConfigureAwait(false);
                deletedMetadata.Add(blobPath);
                // Passing an empty active list deletes every stream the repository lists for this
                // namespace and target.
                deletedMetadata.AddRange(DeleteUnreferencedBlobs(targetGuid, Enumerable.Empty<string>()));
            }
            return deletedMetadata;
        }

        /// <inheritdoc />
        public async Task<object> LoadMetadataForAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken)
        {
            // When nothing is stored, a fresh instance is returned. This requires metadataType to
            // have a public parameterless constructor.
            return await DoLoadAsync(targetGuid, targetType, metadataType, cancellationToken).ConfigureAwait(false)
                   ?? Activator.CreateInstance(metadataType);
        }

        /// <inheritdoc />
        public async Task StoreMetadataForAsync(object metadata, Type targetType, Guid targetGuid, CancellationToken cancellationToken)
        {
            var metadataType = metadata.GetType();
            var tableDefinition = GetTableDefinition(targetType, metadataType);
            var blobLocation = _pathGenerator.GetVirtualPathForMetadata(_definition.Name, targetGuid, tableDefinition.TargetKey, tableDefinition.MetadataKey);
            var activeBlobLocations = new List<string>();
            var properties = metadataType.BuildMetaProperties<SerializableStream>(metadata, string.Empty).ToArray();

            // Stream locations must be assigned before the metadata is serialized, because the
            // serialized metadata carries each stream's location. Numbering restarts at 0 for each
            // property, so paths stay distinct only through the property's path prefix. For
            // example, two streams under one property get indexes 0 and 1.
            await properties
                .ProcessNonNullStreamsAsync(
                    async (property, streams) =>
                    {
                        var i = 0;
                        foreach (var stream in streams)
                        {
                            // Cancelling here happens before anything has been written, so stored
                            // data stays unchanged.
                            cancellationToken.ThrowIfCancellationRequested();
                            var blobPath = GetVirtualPathForStream(property, targetGuid, targetType, i++);
                            activeBlobLocations.Add(blobPath);
                            await stream.SetLocationAsync(blobPath).ConfigureAwait(false);
                        }
                    })
                .ConfigureAwait(false);

            using (var contentStream = new MemoryStream())
            {
                ElementSerializer.Serialize(contentStream, metadata, metadataType, tableDefinition.MetadataKey);
                contentStream.Position = 0;
                await _chunkService.SaveAsync(blobLocation, contentStream, cancellationToken).ConfigureAwait(false);
            }

            // Streams are written only after the metadata itself has been saved. Only modified
            // streams are saved, and each one is disposed once written.
            await properties
                .ProcessNonNullStreamsAsync((property, streams) => StoreStreamsAndDisposeAsync(streams, cancellationToken))
                .ConfigureAwait(false);

            // Every stream the repository lists for this namespace and target that was not
            // assigned a location above is deleted. If no streams were set, that means all of
            // them.
            DeleteUnreferencedBlobs(targetGuid, activeBlobLocations);
        }

        /// <inheritdoc />
        public async Task<object> TryLoadMetadataForAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken)
        {
            return await DoLoadAsync(targetGuid, targetType, metadataType, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deleting all metadata for a given metadata ID, leaving no traces
        /// </summary>
        /// <param name="mediumGuid">medium id</param>
        /// <param name="pdataPath">metadata path</param>
        /// <returns>list of deleted metadata as paths</returns>
        public IEnumerable<string> DeleteMetadata(Guid mediumGuid, string pdataPath)
        {
            var paths = new List<string>();

            var metadataPath = Path.Combine(pdataPath, _pathGenerator.GetVirtualPath(_definition.Name, mediumGuid));

            // Paths are collected before the recursive delete, because afterwards the folder no
            // longer exists. Only top-level files are listed.
            if (Directory.Exists(metadataPath))
            {
                paths.AddRange(Directory.GetFiles(metadataPath));
                Directory.Delete(metadataPath, true);
            }

            // The directory two levels above the metadata folder is removed only when it has no
            // files and no subdirectories. Delete without the recursive flag would fail on a
            // non-empty directory.
            var parent = Directory.GetParent(metadataPath).Parent;
            if (parent != null && parent.Exists && parent.GetFiles().Length == 0 &&
                parent.GetDirectories().Length == 0)
                parent.Delete();
            return paths;
        }

        /// <summary>
        ///     Delete external metadata from storage
        /// </summary>
        /// <param name="targetGuid">the id of the element the metadata is bound with</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="metadataType">the type of the metadata object</param>
        /// <returns>list of deleted metadata as paths</returns>
        public IEnumerable<string> DeleteMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            var deletedMetadata = new List<string>();
            var blobPath = GetVirtualPath(targetGuid, targetType, metadataType);
            if (_chunkService.Exists(blobPath))
            {
                _chunkService.Delete(blobPath);
                deletedMetadata.Add(blobPath);
                // With no active locations, every stream the repository reports for this namespace
                // and target is removed.
                deletedMetadata.AddRange(DeleteUnreferencedBlobs(targetGuid, Enumerable.Empty<string>()));
            }

            return deletedMetadata;
        }

        /// <summary>
        ///     Load external metadata and make migrations in same step
        /// </summary>
        /// <remarks>Use this if you rely on deprecated field definitions after some modification</remarks>
        /// <param name="targetGuid">the id of the element the metadata is bound with</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="metadataType">the type of the metadata object</param>
        /// <param name="migrationFunction">a function transforming the XML metadata object to match the new schema</param>
        /// <returns>on success a metadata object instance is returned or null if no metadata object was found for given target and type</returns>
        public object DoLoadWithMigration(Guid targetGuid, Type targetType, Type metadataType,
            Func<XDocument, XDocument> migrationFunction)
        {
            var contentStream = TryGetStreamAt(targetGuid, targetType, metadataType);

            // The migration function is never invoked when nothing is stored.
            if (contentStream == null) // null means no metadata on disc
                return null;

            contentStream = ApplyMigrationFunction(contentStream, migrationFunction);

            return DeserializeAndPrepareLazyStreams(contentStream, metadataType);
        }

        /// <summary>
        /// Generates the virtual path for the metadata of the given target and metadata type
        /// </summary>
        /// <param name="targetGuid"></param>
        /// <param name="targetType"></param>
        /// <param name="metadataType"></param>
        /// <returns></returns>
        public string GetVirtualPath(Guid targetGuid, Type targetType, Type metadataType)
        {
            var tableDefinition = GetTableDefinition(targetType, metadataType);
            return _pathGenerator.GetVirtualPathForMetadata(_definition.Name, targetGuid, tableDefinition.TargetKey,
                tableDefinition.MetadataKey);
        }

        /// <summary>
        ///     Check if there is external metadata for this target
        /// </summary>
        /// <param name="targetGuid">the id of the element the metadata is bound with</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="metadataType">the type of the metadata object</param>
        /// <returns></returns>
        public bool HasMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            var virtualPath = GetVirtualPath(targetGuid, targetType, metadataType);

            return _chunkService.Exists(virtualPath);
        }

        /// <summary>
        ///     Load external metadata and is none is found, returns new instance of the type ( empty metadata )
        /// </summary>
        /// <param name="targetGuid">the id of the element the metadata is bound with</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="metadataType">the type of the metadata object</param>
        /// <returns>on success a metadata object instance is returned or null if no metadata object was found for given target and type</returns>
        public object LoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            var metaDataInstance = DoLoad(targetGuid, targetType, metadataType);
            // Falls back to an empty instance, which needs a public parameterless constructor on
            // metadataType.
            return metaDataInstance
                   ?? Activator.CreateInstance(metadataType);
        }

        /// <summary>
        ///     Store metadata, overwriting if already exists
        /// </summary>
        /// <param name="metadata">the metadata to store</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="targetGuid">the guid of the element the metadata is bound with</param>
        public void StoreMetadataFor(object metadata, Type targetType, Guid targetGuid)
        {
            var metadataType = metadata.GetType();
            var tableDefinition = GetTableDefinition(targetType, metadataType);
            var blobLocation = _pathGenerator.GetVirtualPathForMetadata(_definition.Name, targetGuid, tableDefinition.TargetKey, tableDefinition.MetadataKey);
            var activeBlobLocations = new List<string>();
            var properties = metadataType.BuildMetaProperties<SerializableStream>(metadata, string.Empty).ToArray();

            // Same order as the async version: assign locations, serialize the metadata, save the
            // streams, then remove unreferenced streams.
            properties.ProcessNonNullStreams((property, streams) =>
            {
                var i = 0;
                foreach (var stream in streams)
                {
                    var blobPath = GetVirtualPathForStream(property, targetGuid, targetType, i++);
                    activeBlobLocations.Add(blobPath);
                    stream.SetLocation(blobPath);
                }
            });

            using (var contentStream = new MemoryStream())
            {
                ElementSerializer.Serialize(contentStream, metadata, metadataType, tableDefinition.MetadataKey);
                contentStream.Position = 0;
                _chunkService.Save(blobLocation, contentStream);
            }

            // Streams that are not modified are neither saved nor disposed here.
            properties.ProcessNonNullStreams((property, streams) => StoreStreams(streams));

            // Any stored stream for this namespace and target whose path is not in
            // activeBlobLocations is deleted.
            DeleteUnreferencedBlobs(targetGuid, activeBlobLocations);
        }

        /// <summary>
        ///     Try to load metadata and returns null if not found.
        /// </summary>
        /// <remarks>loading external metadata of an element just to check if it exists would waste a lot of ressources</remarks>
        /// <param name="targetGuid">the id of the element the metadata is bound with</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="metadataType">the type of the metadata object</param>
        /// <returns>on success a metadata object instance is returned or null if no metadata object was found for given target and type</returns>
        public object TryLoadMetadataFor(Guid targetGuid, Type targetType, Type metadataType)
        {
            return DoLoad(targetGuid, targetType, metadataType);
        }

        /// <summary>
        /// The stream is typed as object only so the same variable can be reassigned to the
        /// migrated copy. The caller's stream is always disposed here, and a new stream positioned
        /// at 0 is returned in its place.
        /// </summary>
        private static Stream ApplyMigrationFunction(object contentStream, Func<XDocument, XDocument> migrationFunction)
        {
            //note: XDocument.Load leaves the stream opened. we need to dispose it here before overwriting the variable
            var original = XDocument.Load((Stream) contentStream);

            // The migration function receives the document exactly as stored and must return a
            // document that matches the current schema of metadataType. The returned document is
            // what gets deserialized.
            var migrated = migrationFunction.Invoke(original);

            ((Stream) contentStream).Dispose(); // close the old stream to prevent locking.
            contentStream = new MemoryStream();
            // Formatting is disabled so that no whitespace is added that the deserializer would
            // have to tolerate.
            migrated.Save((Stream) contentStream, SaveOptions.DisableFormatting);
            ((Stream) contentStream).Position = 0;
            return (Stream) contentStream;
        }

        /// <summary>
        /// Delete previously stored streams that are no longer referenced by active metadata
        /// </summary>
        /// <param name="targetGuid">target guid of the metadata</param>
        /// <param name="activeBlobs">list of active virtual locations for streams</param>
        /// <returns>list of deleted metadata as paths</returns>
        private IEnumerable<string> DeleteUnreferencedBlobs(Guid targetGuid, IEnumerable<string> activeBlobs)
        {
            var deletedMetadata = new List<string>();
            // A null result means there is nothing to clean up, so an empty list is returned
            // rather than throwing.
            var allStreams = _externalMetadataRepository.FindAllMetadataStreamsForTarget(_definition.Name, targetGuid);
            if (allStreams == null)
                return deletedMetadata;

            // Except also collapses duplicate paths, so each blob is deleted at most once.
            foreach (var blob in allStreams.Except(activeBlobs))
            {
                _chunkService.Delete(blob);
                deletedMetadata.Add(blob);
            }

            return deletedMetadata;
        }

        private object DeserializeAndPrepareLazyStreams(Stream contentStream, Type metadataType)
        {
            var metadata = ElementSerializer.Deserialize(contentStream, _logger, metadataType);

            // Deserialized streams only hold their location. Giving each one the chunk service
            // lets its content be read on first access instead of being read here.
            metadataType
                .BuildMetaProperties<SerializableStream>(metadata, string.Empty)
                .ProcessNonNullStreams((property, streams) => PrepareStreamsForLazyLoad(streams));

            return metadata;
        }

        private object DoLoad(Guid targetGuid, Type targetType, Type metadataType)
        {
            using (var contentStream = TryGetStreamAt(targetGuid, targetType, metadataType))
            {
                // An empty stream is treated the same as missing metadata, so callers receive null
                // instead of a deserialization error.
                if (contentStream.IsNullOrEmpty())
                    // when no data is stored for what ever reason. ( empty stream from some writing issue )
                    // we discard and return null instead.
                    return null;

                return DeserializeAndPrepareLazyStreams(contentStream, metadataType);
            }
        }

        private async Task<object> DoLoadAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken)
        {
            using (var contentStream = await TryGetStreamAtAsync(targetGuid, targetType, metadataType, cancellationToken).ConfigureAwait(false))
            {
                // Cancellation is checked once after loading, so a cancelled call never starts
                // deserializing.
                cancellationToken.ThrowIfCancellationRequested();

                // Only a missing chunk yields null on this path. The stream itself is not checked for
                // emptiness.
                return contentStream == null
                    ? null
                    : DeserializeAndPrepareLazyStreams(contentStream, metadataType);
            }
        }

        private TableDefinition GetTableDefinition(Type targetType, Type metadataType)
        {
            // Types must match exactly. A base class or interface of the registered type will not
            // be found. SingleOrDefault throws if more than one table matches the same pair.
            var tableDefinition =
                _definition.Tables.SingleOrDefault(definition =>
                    definition.TargetType == targetType
                    && definition.MetadataType == metadataType);
            if (tableDefinition == null)
                throw new ArgumentException(
                    $"Either the definition of the metadata is missing, or a wrong type was used. Beware: The types have to match exactly - no mixing of classes and interfaces allowed! targetType: {targetType.FullName} metadataType: {metadataType.FullName}");
            return tableDefinition;
        }

        private string GetVirtualPathForStream(MetaProperty property, Guid targetGuid, Type targetType, int index)
        {
            // The stream path uses the short Name of targetType, unlike the metadata path, which
            // is built from the table's keys.
            return _pathGenerator.GetVirtualPathForStream(_definition.Name, targetGuid, property.PathPrefix, index,
                targetType.Name);
        }

        /// <summary>
        ///     Sets the chunk service required for streams to allow lazy loading.
        /// </summary>
        /// <param name="streams">the streams to prepare for lazy loading</param>
        private void PrepareStreamsForLazyLoad(IEnumerable<SerializableStream> streams)
        {
            foreach (var serializableStream in streams)
            {
                ((ISerializableStreamInternal) serializableStream).ChunkService = _chunkService;
            }
        }

        /// <summary>
        ///     Store modified streams, close streams at the end, avoiding locking access
        /// </summary>
        /// <remarks>accessor will access stream if closed, but random writes will be avoided</remarks>
        /// <param name="streams">the streams that may contain new information</param>
        private void StoreStreams(IEnumerable<SerializableStream> streams)
        {
            foreach (var stream in streams.Where(serializableStream => serializableStream.IsModified))
            {
                _chunkService.Save(stream.Location, stream);
                stream.Dispose();
            }
        }

        /// <summary>
        ///     Loads the metadata from the chunk service
        /// </summary>
        /// <param name="targetGuid">the id of the element the metadata is bound with</param>
        /// <param name="targetType">the type of the element the metadata is bound with</param>
        /// <param name="metadataType">the type of the metadata object</param>
        /// <returns>on success an open stream of the stored metadata or null if not found</returns>
        private Stream TryGetStreamAt(Guid targetGuid, Type targetType, Type metadataType)
        {
            while (true)
            {
                var virtualPath = GetVirtualPath(targetGuid, targetType, metadataType);
                // The existence check and the load are separate calls, so the chunk can still
                // disappear between them.
                if (_chunkService.Exists(virtualPath))
                    return _chunkService.Load(virtualPath);
                else
                    return null;
            }
        }

        private async Task<Stream> TryGetStreamAtAsync(Guid targetGuid, Type targetType, Type metadataType, CancellationToken cancellationToken)
        {
            var virtualPath = GetVirtualPath(targetGuid, targetType, metadataType);
            if (await _chunkService.ExistsAsync(virtualPath, cancellationToken).ConfigureAwait(false))
                return await _chunkService.LoadAsync(virtualPath, cancellationToken).ConfigureAwait(false);

            return null;
        }

        private async Task StoreStreamsAndDisposeAsync(IEnumerable<SerializableStream> streams,
            CancellationToken cancellationToken)
        {
            foreach (var stream in streams.Where(serializableStream => serializableStream.IsModified))
            {
                // Cancellation between streams can leave some streams saved and others not. The
                // metadata itself has already been written at this point.
                cancellationToken.ThrowIfCancellationRequested();
                // The stream is disposed even if saving fails or is cancelled, but only for
                // modified streams.
                using (stream)
                {
                    await _chunkService.SaveAsync(stream.Location, stream, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
