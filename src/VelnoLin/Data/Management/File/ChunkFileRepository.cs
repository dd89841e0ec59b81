using VelnoLin.Data.Management.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.IO;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// Each public member asserts its path before delegating to the virtual storage, except the
    /// size, free-space and copy members, which pass their arguments through unchecked.
    /// </summary>
    public class ChunkFileRepository : IChunkRepository
    {
        /// <summary>
        /// The virtual storage where the files will be saved.
        /// </summary>
        private readonly VirtualStorage _virtualStorage;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="virtualStorage">The storage that holds the chunks.</param>
        public ChunkFileRepository(VirtualStorage virtualStorage)
        {
            // Every member uses the storage without a null check, so the constructor rejects null
            // once here.
            Assertion.NotNull(virtualStorage, nameof(virtualStorage));

            _virtualStorage = virtualStorage;
        }

        /// <inheritdoc cref="IChunkRepository.LoadChunk"/>
        public virtual Stream LoadChunk(string virtualPath)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            return _virtualStorage.LoadFile(virtualPath);
        }

        /// <inheritdoc cref="IChunkRepository.LoadChunkAsync"/>
        public async Task<Stream> LoadChunkAsync(string virtualPath, CancellationToken cancellationToken = default)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            // Task.Run moves the blocking storage call onto a pool thread; the token only stops
            // the work if it is cancelled before the task starts, not once LoadFile is running.
            return await Task.Run(() => _virtualStorage.LoadFile(virtualPath), cancellationToken).ConfigureAwait(false);
        }

        public byte[] Load(string virtualPath)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            return _virtualStorage.Load(virtualPath);
        }
        
        /// <inheritdoc cref="IChunkRepository.SaveChunkAsync"/>
        public virtual async Task SaveChunkAsync(string virtualPath, Stream data, CancellationToken cancellationToken = default)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));
            Assertion.NotNull(data, nameof(data));

            await _virtualStorage.SaveFileAsync(data, virtualPath, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc cref="IChunkRepository.DeleteChunk"/>
        public virtual void DeleteChunk(string virtualPath)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            _virtualStorage.DeleteFile(virtualPath);
        }

        /// <inheritdoc/>
        public virtual async Task DeleteChunkAsync(string virtualPath, CancellationToken cancellationToken = default)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            // The delete runs on a pool thread through the shared helper, so cancelling after it
            // has started does not undo or stop it.
            await InternalDeleteFileAsync(virtualPath, cancellationToken);
        }

        /// <summary>
        /// Deletes a directory from the storage.
        /// </summary>
        /// <param name="virtualPath">The path of the directory to delete.</param>
        /// <param name="includeSubDir">Whether subdirectories are deleted too.</param>
        public virtual void DeleteDirectory(string virtualPath, bool includeSubDir = true)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            _virtualStorage.DeleteDirectory(virtualPath, includeSubDir);
        }

        /// <inheritdoc cref="IChunkRepository.Exists"/>
        public virtual bool Exists(string virtualPath)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            return _virtualStorage.FileExists(virtualPath);
        }
        
        /// <inheritdoc cref="IChunkRepository.ExistsAsync"/>
        public virtual async Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken = default)
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            return await InternalExistsAsync(virtualPath, cancellationToken);
        }

        /// <inheritdoc/>
        public async Task SaveOrReplaceChunkAsync(string virtualPath, Stream dataStream, CancellationToken cancellationToken = default) 
        {
            Assertion.NotNullOrEmpty(virtualPath, nameof(virtualPath));

            // Delete chunk if it already exists
            if (!string.IsNullOrEmpty(virtualPath) && await InternalExistsAsync(virtualPath, cancellationToken))
                await InternalDeleteFileAsync(virtualPath, cancellationToken);

            // Save chunk
            await _virtualStorage.SaveFileAsync(dataStream, virtualPath, cancellationToken);
        }

        /// <summary>
        /// Asynchronously checks if a file exists in the chunk repository.
        /// </summary>
        /// <param name="virtualPath">The path of the file to check.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        /// <returns>True if the file exists, otherwise false.</returns>
        private async Task<bool> InternalExistsAsync(string virtualPath, CancellationToken cancellationToken)
        {
            // The token is honoured only before the pool thread picks up the work; a FileExists
            // call that has already started runs to completion.
            return await Task.Run(() => _virtualStorage.FileExists(virtualPath), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously deletes a file from the chunk repository.
        /// </summary>
        /// <param name="virtualPath">The path of the file to delete.</param>
        /// <param name="cancellationToken">An optional cancellation token.</param>
        private async Task InternalDeleteFileAsync(string virtualPath, CancellationToken cancellationToken)
        {
            await Task.Run(() => _virtualStorage.DeleteFile(virtualPath), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the size in bytes of a file from a specified path.
        /// </summary>
        /// <param name="virtualPath">The path of the file to get the size of.</param>
        /// <returns>The size of the specified file in bytes.</returns>
        public long GetSizeInBytes(string virtualPath)
        {
            // No argument assertion here, unlike the load, save and delete members; a null or
            // empty path goes straight to the storage.
            return _virtualStorage.GetFileSize(virtualPath);
        }

        /// <inheritdoc/>
        public ulong FreeSpaceForChunks()
        {
            // The result is unsigned, so callers comparing it with signed chunk sizes from
            // GetSizeInBytes must convert one side.
            return _virtualStorage.GetAvailiableSpace();
        }


        /// <inheritdoc/>
        public void CopyChunk(string sourceChunkPath, string targetChunkPath, bool overwriteIfExists = false)
        {
            // Whether an existing target causes a failure or is replaced depends on
            // overwriteIfExists, which defaults to false.
            _virtualStorage.CopyFile(sourceChunkPath, targetChunkPath, overwriteIfExists);
        }

        /// <inheritdoc/>
        public void CopyDirectory(string oldLocation, string newLocation, bool copySubDirs, bool overwriteIfExists = false)
        {
            _virtualStorage.CopyDirectory(oldLocation, newLocation, copySubDirs, overwriteIfExists);
        }

        /// <inheritdoc/>
        public string GetVirtualPath(VelnoLin.Data.Dto.Base.DtoBase dto)
        {
            return _virtualStorage.GetVirtualPath(dto);
        }


    }
}
