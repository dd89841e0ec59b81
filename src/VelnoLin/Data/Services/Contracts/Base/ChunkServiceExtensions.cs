/*
 * Copies a local directory tree into chunk storage and wraps IChunkService with short load, save,
 * exists and delete helpers. CopyDirectory maps each file under the source root to a path relative
 * to the destination and saves the files one by one. LoadStreamAndConvertToArray asks for a
 * chunk's size before loading it. Each async variant runs the matching synchronous contract call
 * through Task.Run, so its token only cancels a task that has not started yet.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Services;

namespace VelnoLin.Data.Services.Contracts.Base
{
    public static class ChunkServiceExtensions
    {
        public static void CopyDirectory(this IChunkService chunkService, string absoluteSourcePath, string relativeDestinationPath)
        {
            // Not async because this is mostly used during initialization (i.e. on OpenWorkstation).
            absoluteSourcePath = Path.GetFullPath(absoluteSourcePath);
            var sourceDir = new DirectoryInfo(absoluteSourcePath);
            // A missing source folder fails here, before any file is listed or saved.
            if (!sourceDir.Exists) throw new FenterixMissingFolderException("Could not copy the directory to the server because source directory was not found.", absoluteSourcePath);

            // Trailing separators are trimmed so that the length covers the root path alone, and
            // the Substring below can skip exactly one separator. For example, "C:\data\" trims to
            // "C:\data" (7 characters), and "C:\data\a\b.txt" then yields "a\b.txt".
            var sourceDirNameLength = sourceDir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length;

            sourceDir.GetFiles("*.*", SearchOption.AllDirectories)
                .Select(fileInfo =>
                {
                    var sourceFile = fileInfo.FullName;
                    // The relative part keeps any subfolders, so the destination mirrors the
                    // source tree. Path.Combine joins it onto relativeDestinationPath.
                    var destinationFile = Path.Combine(relativeDestinationPath, fileInfo.FullName?.Substring(sourceDirNameLength + 1, fileInfo.FullName.Length - sourceDirNameLength - 1) ?? string.Empty);

                    return new FileCopyParameters(sourceFile, destinationFile);
                })
                .ForEach(fileCopyParameters =>
                {
                    // Each file is opened for reading, and the open stream goes to SaveChunk
                    // inside the StorageInfo. Files are saved in the order GetFiles returns them.
                    chunkService.SaveChunk(new StorageInfo(fileCopyParameters.DestinationFile, File.OpenRead(fileCopyParameters.SourceFile)));
                });
        }

        public static byte[] LoadStreamAndConvertToArray(this IChunkService chunkService, string virtualPath)
        {
            // The size is fetched first, as a separate service call, so the array can be sized
            // before the chunk is read.
            var chunkSizeInBytes = chunkService.GetChunkSizeInBytes(virtualPath);

            using (var stream = chunkService.LoadChunk(virtualPath))
            {
                // The long size is narrowed to int for the ToArray extension.
                return stream.ToArray((int)chunkSizeInBytes);
            }
        }

        /// <summary>Loads the chunk stored under the virtual path.</summary>
        public static Stream Load(this IChunkService chunkService, string virtualPath)
        {
            return chunkService.LoadChunk(virtualPath);
        }

        public static Task<Stream> LoadAsync(this IChunkService chunkService, string virtualPath, CancellationToken cancellationToken)
        {
            return Task.Run(() => chunkService.LoadChunk(virtualPath), cancellationToken);
        }

        /// <summary>The chunk stored under the virtual path, or null when there is none.</summary>
        public static Task<Stream> TryLoadAsync(this IChunkService chunkService, string virtualPath, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                var bytes = chunkService.TryLoad(virtualPath);
                // A null result from TryLoad passes through as null. Otherwise the bytes are
                // wrapped in a MemoryStream so callers receive a Stream.
                return bytes == null ? null : (Stream)new MemoryStream(bytes);
            }, cancellationToken);
        }

        public static Task<bool> ExistsAsync(this IChunkService chunkService, string virtualPath, CancellationToken cancellationToken)
        {
            return Task.Run(() => chunkService.Exists(virtualPath), cancellationToken);
        }

        /// <summary>Saves the stream under the virtual path; the stream is read from its start.</summary>
        public static void Save(this IChunkService chunkService, string virtualPath, Stream data)
        {
            chunkService.SaveChunk(new StorageInfo(virtualPath, data));
        }

        public static Task SaveAsync(this IChunkService chunkService, string virtualPath, Stream data, CancellationToken cancellationToken)
        {
            return Task.Run(() => chunkService.SaveChunk(new StorageInfo(virtualPath, data)), cancellationToken);
        }

        public static void Delete(this IChunkService chunkService, string virtualPath)
        {
            chunkService.DeleteChunk(virtualPath);
        }

        public static Task DeleteAsync(this IChunkService chunkService, string virtualPath, CancellationToken cancellationToken)
        {
            return Task.Run(() => chunkService.DeleteChunk(virtualPath), cancellationToken);
        }
    }
}
