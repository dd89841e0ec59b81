using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// The media storage data service of the server, reached over HTTP.
    /// </summary>
    public class MediaStorageDataServiceClient : DataServiceClientBase, IMediaStorageDataService
    {
        public MediaStorageDataServiceClient(HttpClient httpClient, ISerializer serializer)
            : base(httpClient, serializer, "mediastorage")
        {
        }

        /// <summary>
        /// The medium goes to the server as its description, its file and its preview (bytes and extension each).
        /// </summary>
        public async Task<MediaBaseDto> SaveAsync(IMediaStorageInfo mediaStorageDto, CancellationToken cancellationToken)
        {
            var mediaBaseDto = await mediaStorageDto.GetMediaDtoAsync(cancellationToken).ConfigureAwait(false);
            var original = await mediaStorageDto.GetOriginalMediaAsync(cancellationToken).ConfigureAwait(false);
            var preview = await mediaStorageDto.TryGetPreviewMediaAsync(cancellationToken).ConfigureAwait(false);
            return await InvokeAsync<MediaBaseDto>(nameof(SaveAsync), cancellationToken, mediaBaseDto, original.Data, original.Extension, preview?.Data, preview?.Extension)
                .ConfigureAwait(false);
        }

        public Task<string> SavePreviewImageAsync(Guid mediumGuid, Stream previewImageStream, Guid patientGuid = default, CancellationToken cancellationToken = default) =>
            InvokeAsync<string>(nameof(SavePreviewImageAsync), cancellationToken, mediumGuid, previewImageStream, patientGuid);
    }
}
