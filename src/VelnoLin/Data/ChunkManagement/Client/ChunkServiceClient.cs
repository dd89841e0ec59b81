using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Communication;

namespace VelnoLin.Data.ChunkManagement.Client
{
    /// <summary>
    /// The chunk service (files of the media share) of the server, reached over HTTP.
    /// </summary>
    public class ChunkServiceClient : DataServiceClientBase, IChunkService
    {
        public ChunkServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "chunk")
        {
        }

        public System.IO.Stream LoadChunk(string virtualPath) =>
            Invoke<System.IO.Stream>(nameof(LoadChunk), virtualPath);

        public byte[] TryLoad(string virtualPath) =>
            Invoke<byte[]>(nameof(TryLoad), virtualPath);

        /// <summary>
        /// The chunk goes as its path and bytes, from its start as the service reads it (a storage info is a streamed
        /// WCF message: its path a header, its data the body).
        /// </summary>
        public void SaveChunk(StorageInfo storageInfo)
        {
            if (storageInfo.Data.CanSeek)
                storageInfo.Data.Position = 0;
            Invoke<bool>(nameof(Save), storageInfo.VirtualPath, storageInfo.Data);
        }

        public bool Save(string virtualPath, byte[] data) =>
            Invoke<bool>(nameof(Save), virtualPath, data);

        public Task Save_Async(string virtualPath, byte[] data) =>
            InvokeAsync(nameof(Save_Async), CancellationToken.None, virtualPath, data);

        public void DeleteChunk(string virtualPath) =>
            Invoke(nameof(DeleteChunk), virtualPath);

        public bool Exists(string virtualPath) =>
            Invoke<bool>(nameof(Exists), virtualPath);

        public long GetChunkSizeInBytes(string virtualPath) =>
            Invoke<long>(nameof(GetChunkSizeInBytes), virtualPath);

        public ulong GetAvailiableSpaceInPDataRedesign() =>
            Invoke<ulong>(nameof(GetAvailiableSpaceInPDataRedesign));

        public string GetVirtualPath(DtoBase dto) =>
            Invoke<string>(nameof(GetVirtualPath), dto);
    }
}
