/*
 * Disposable source for a save, fetching asynchronously the medium's DTO, its original content
 * and, through a Try method, a preview.
 */
using VelnoLin.Data.Dto;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public interface IMediaStorageInfo : IDisposable
    {
        Task<MediaBaseDto> GetMediaDtoAsync(CancellationToken cancellationToken);

        Task<IMediaData> GetOriginalMediaAsync(CancellationToken cancellationToken);

        Task<IMediaData> TryGetPreviewMediaAsync(CancellationToken cancellationToken);
    }
}
