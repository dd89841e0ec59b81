/*
 * Exposes a chunk repository as a WCF service that loads, saves, deletes and queries data chunks
 * addressed by virtual path. Most methods turn forward slashes into backslashes before calling the
 * repository, and wrap repository failures in read, write, delete or not-supported exceptions. The
 * byte-array helpers TryLoad, Save and Save_Async go through LoadChunk and SaveChunk, so they get
 * the same path conversion and error wrapping. One instance serves all calls concurrently, sharing
 * only the injected repository and logger.
 */
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Services;

using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

namespace VelnoLin.Data.Services.Base
{
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ChunkService : IChunkService
    {
        private readonly IChunkRepository _chunkRepository;
        private readonly ILogger _logger;

        public ChunkService(IChunkRepository chunkRepository, ILoggerService loggerService)
        {
            _chunkRepository = chunkRepository;
            _logger = loggerService.GetLogger(GetType());
        }

        public Stream LoadChunk(string virtualPath)
        {
            _logger.Debug($"LoadChunk: {virtualPath}.");
            Assertion.NotNullOrEmpty(virtualPath, () => virtualPath);

            try
            {
                // The repository stream is wrapped in FenterixReadOnceStream before it is
                // returned. Any failure in either step surfaces as FenterixReadException, with the
                // original exception as its inner exception.
                return new FenterixReadOnceStream(_chunkRepository.LoadChunk(virtualPath.Replace("/", "\\")));
            }
            catch (Exception exc)
            {
                throw new FenterixReadException("Error loading chunk", exc);
            }
        }

        public byte[] TryLoad(string virtualPath)
        {
            // The converted path is used only for the existence check; LoadChunk gets the original
            // path and converts it again. For example, "a/b" is checked as "a\b".
            var vp = virtualPath.Replace("/", "\\");

            if (_chunkRepository.Exists(vp))
            {
                return LoadChunk(virtualPath).ToArray();
            }

            // A missing chunk yields null rather than an exception.
            return null;
        }

        public void SaveChunk(StorageInfo storageInfo)
        {
            try
            {
                //reset position to read from beginning
                if (storageInfo.Data.CanSeek)
                    storageInfo.Data.Position = 0;

                // Wait blocks the caller until the async save finishes and reports failures as an
                // AggregateException. That AggregateException is then wrapped again in
                // FenterixWriteException.
                _chunkRepository.SaveChunkAsync(storageInfo.VirtualPath.Replace("/", "\\"), storageInfo.Data).Wait();
            }
            catch (Exception exc)
            {
                throw new FenterixWriteException("Error saving chunk", exc);
            }
        }

        public async Task SaveChunk_Async(StorageInfo storageInfo)
        {
            try
            {
                //reset position to read from beginning
                if (storageInfo.Data.CanSeek)
                    storageInfo.Data.Position = 0;

                // Awaiting passes the repository's own exception through as the inner exception,
                // without the extra AggregateException layer that SaveChunk adds.
                await _chunkRepository.SaveChunkAsync(storageInfo.VirtualPath.Replace("/", "\\"), storageInfo.Data);
            }
            catch (Exception exc)
            {
                throw new FenterixWriteException("Error saving chunk", exc);
            }
        }

        public bool Save(string virtualPath, byte[] data)
        {
            SaveChunk(new StorageInfo(virtualPath, new MemoryStream(data)));
            // Always returns true; a failed save throws FenterixWriteException from SaveChunk
            // instead of returning false.
            return true;
        }

        public async Task Save_Async(string virtualPath, byte[] data)
        {
            await SaveChunk_Async(new StorageInfo(virtualPath, new MemoryStream(data)));
        }

        public void DeleteChunk(string virtualPath)
        {
            Assertion.NotNullOrEmpty(virtualPath, () => virtualPath);

            try
            {
                _chunkRepository.DeleteChunk(virtualPath.Replace("/", "\\"));
            }
            catch (Exception exc)
            {
                throw new FenterixDeleteException("Error deleting chunk", exc);
            }
        }

        public bool Exists(string virtualPath)
        {
            Assertion.NotNullOrEmpty(virtualPath, () => virtualPath);

            try
            {
                return _chunkRepository.Exists(virtualPath.Replace("/", "\\"));
            }
            catch (Exception exc)
            {
                throw new FenterixReadException("Error checking existance of virtual path", exc);
            }
        }

        public long GetChunkSizeInBytes(string virtualPath)
        {
            // The path is passed on unchanged, so forward slashes are not converted here, and
            // repository errors propagate unwrapped.
            return _chunkRepository.GetSizeInBytes(virtualPath);
        }

        public ulong GetAvailiableSpaceInPDataRedesign()
        {
            return _chunkRepository.FreeSpaceForChunks();
        }

        public string GetVirtualPath(DtoBase dto)
        {
            Assertion.NotNull(dto, () => dto);

            try
            {
                return _chunkRepository.GetVirtualPath(dto);
            }
            catch (Exception exc)
            {
                // Any repository failure is reported as FenterixNotSupportedException, with the
                // original exception kept as its inner exception.
                throw new FenterixNotSupportedException("Error getting virtual path ", exc);
            }
        }
    }
}
