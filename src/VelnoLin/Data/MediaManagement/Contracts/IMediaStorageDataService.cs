/*
 * Declares saving a medium from an IMediaStorageInfo bundle and saving a preview image stream for
 * a medium, both asynchronously.
 */
using VelnoLin.Data.Dto;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public interface IMediaStorageDataService
    {
        Task<MediaBaseDto> SaveAsync(IMediaStorageInfo mediaStorageDto, CancellationToken cancellationToken);

        Task<string> SavePreviewImageAsync(Guid mediumGuid, Stream previewImageStream, Guid patientGuid = default, CancellationToken cancellationToken = default);
    }
}
