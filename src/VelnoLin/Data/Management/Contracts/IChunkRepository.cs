/*
 * Contract for storing binary chunks addressed by virtual path. It has async and sync forms for
 * load, save, existence checks and delete, plus directory delete and copy, size and free-space
 * queries. GetVirtualPath maps a DTO to the path its file is stored under, so a caller can derive
 * that key from a DTO and then pass it to the other members.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Management.Contracts
{
        public interface IChunkRepository
        {
                Task<Stream> LoadChunkAsync(string virtualPath, CancellationToken cancellationToken = default(CancellationToken));

                Task SaveChunkAsync(string virtualPath, Stream data, CancellationToken cancellationToken = default(CancellationToken));

                Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken = default(CancellationToken));

                Task DeleteChunkAsync(string virtualPath, CancellationToken cancellationToken = default(CancellationToken));

                Task SaveOrReplaceChunkAsync(string virtualPath, Stream dataStream, CancellationToken cancellationToken = default(CancellationToken));

                Stream LoadChunk(string virtualPath);
                byte[] Load(string virtualPath);

                void DeleteChunk(string virtualPath);

                void DeleteDirectory(string virtualPath, bool includeSubDir = true);

                bool Exists(string virtualPath);

                ulong FreeSpaceForChunks();

                long GetSizeInBytes(string virtualPath);

                void CopyChunk(string sourceChunkPath, string targetChunkPath, bool overwriteIfExists = false);

                /// <summary>
                /// overwriteIfExists defaults to false, so copying onto an existing target needs it
                /// set explicitly; copySubDirs has no default and must always be given.
                /// </summary>
                void CopyDirectory(string oldLocation, string newLocation, bool copySubDirs, bool overwriteIfExists = false);

                /// <summary>
                /// The virtual path under which the file of the given DTO is stored.
                /// </summary>
                string GetVirtualPath(VelnoLin.Data.Dto.Base.DtoBase dto);
        }
}
