/*
 * Stores a medium's binary content and its preview through a chunk repository, then saves the
 * medium's record with the file paths it was written to. SaveAsync takes everything from an
 * IMediaStorageInfo. It builds the original's path from the virtual storage location plus the
 * original's extension, writes the original and, when there is one, the preview, and saves the
 * record last. SavePreviewImageAsync replaces the preview of an existing medium, derives the
 * preview's path from the stored file path, saves the record and then publishes a preview-changed
 * notification. Both methods write the data before the record, so an exception from a chunk write
 * stops the method before the record is saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Images;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Management;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Data.MediaManagement
{
    public sealed class MediaStorageDataService : IMediaStorageDataService
    {
        private readonly IChunkRepository _chunkRepository;
        private readonly IDbQueryProvider _dbQueryProvider;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly INotificationSendingManager _notificationSendingManager;
        private readonly IVirtualStorageLocationProvider _virtualStorageLocationProvider;
        #region Constructor
        /// <summary>
        /// Every dependency is required; a null one throws ArgumentNullException here rather than
        /// at first use.
        /// </summary>
        public MediaStorageDataService(IDbQueryProvider dbQueryProvider, IVirtualStorageLocationProvider virtualStorageLocationProvider, IChunkRepository chunkRepository, IMediaBaseDataService mediaBaseDataService, INotificationSendingManager notificationSendingManager)
        {
            _dbQueryProvider = dbQueryProvider ?? throw new ArgumentNullException(nameof(dbQueryProvider));
            _virtualStorageLocationProvider = virtualStorageLocationProvider ?? throw new ArgumentNullException(nameof(virtualStorageLocationProvider));
            _chunkRepository = chunkRepository ?? throw new ArgumentNullException(nameof(chunkRepository));
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _notificationSendingManager = notificationSendingManager ?? throw new ArgumentNullException(nameof(notificationSendingManager));
        }
        #endregion

        /// <inheritdoc />
        public async Task<MediaBaseDto> SaveAsync(IMediaStorageInfo mediaStorageInfo, CancellationToken cancellationToken)
        {
            if (mediaStorageInfo == null) throw new ArgumentNullException(nameof(mediaStorageInfo));

            // The DTO is fetched before any path is computed because the virtual location is
            // derived from it.
            var mediaBaseDto = await mediaStorageInfo.GetMediaDtoAsync(cancellationToken).ConfigureAwait(false);

            var originalMedia = await mediaStorageInfo.GetOriginalMediaAsync(cancellationToken).ConfigureAwait(false);
            // The extension is appended to the location string as given; for a location "media/m1"
            // and an extension ".png" the path becomes "media/m1.png".
            mediaBaseDto.FilePath = _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(mediaBaseDto) + originalMedia.Extension;
            await _chunkRepository.SaveChunkAsync(mediaBaseDto.FilePath, originalMedia.Data, cancellationToken).ConfigureAwait(false);

            // A null result means there is no preview, and PreviewFilePath then keeps whatever
            // value the DTO came with.
            var previewMediaResult = await mediaStorageInfo.TryGetPreviewMediaAsync(cancellationToken).ConfigureAwait(false);
            if (previewMediaResult != null)
            {
                // Original and preview share the same virtual location; the preview carries a
                // ".preview" marker before its extension, so it never writes to the original's path.
                mediaBaseDto.PreviewFilePath = _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(mediaBaseDto) + ".preview" + previewMediaResult.Extension;
                await _chunkRepository.SaveChunkAsync(mediaBaseDto.PreviewFilePath, previewMediaResult.Data, cancellationToken).ConfigureAwait(false);
            }

            // The record is saved only after every chunk write has finished, so the returned DTO
            // carries the paths that were actually written.
            return await _mediaBaseDataService.SaveAsync(mediaBaseDto, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<string> SavePreviewImageAsync(Guid mediumGuid, Stream previewImageStream, Guid patientGuid, CancellationToken cancellationToken)
        {
            // Guid.Empty counts as a missing guid.
            if (mediumGuid == default)
                throw new FenterixInvalidArgumentException("A medium guid is required for saving a preview image.");
            if (previewImageStream == null)
                throw new FenterixInvalidArgumentException("A preview image stream is required for saving a preview image.");

            var mediaBaseDto = await _mediaBaseDataService.GetByGuidAsync(mediumGuid, cancellationToken).ConfigureAwait(false);
            if (mediaBaseDto == null)
                throw new FenterixMissingDataException($"No medium with the guid '{mediumGuid}' could be found.");

            // A stored path "media/m1.png" gives ".png", and ChangeExtension turns it into
            // "media/m1.preview.jpg". A null or extensionless FilePath gives a null or empty
            // extension, so the path is rebuilt from the virtual location instead and ends in
            // ".preview.jpg".
            var mediaExtension = Path.GetExtension(mediaBaseDto.FilePath);
            if (string.IsNullOrEmpty(mediaExtension))
                mediaBaseDto.PreviewFilePath = _virtualStorageLocationProvider.GetMediaVirtualStorageLocation(mediaBaseDto) + ".preview.jpg";
            else
                mediaBaseDto.PreviewFilePath = Path.ChangeExtension(mediaBaseDto.FilePath, ".preview.jpg");

            // The preview is stored under a ".preview.jpg" name whatever the stream's content is.
            await _chunkRepository.SaveChunkAsync(mediaBaseDto.PreviewFilePath, previewImageStream, cancellationToken).ConfigureAwait(false);
            var savedMediaBaseDto = await _mediaBaseDataService.SaveAsync(mediaBaseDto, cancellationToken).ConfigureAwait(false);
            // The notification is built from the DTO returned by the save, so it reports the
            // preview path as stored.
            await SendPreviewImageChangedNotification(savedMediaBaseDto, patientGuid, cancellationToken).ConfigureAwait(false);

            return savedMediaBaseDto.PreviewFilePath;
        }

        /// <summary>
        /// Publishes a PreviewImageChangedNotification for the medium, addressed to the given
        /// patient guid.
        /// </summary>
        private async Task SendPreviewImageChangedNotification(MediaBaseDto mediaBaseDto, Guid patientGuid, CancellationToken cancellationToken)
        {
            // The patient is looked up only when the caller passes Guid.Empty and the medium has a
            // PatientKey. Without a key, the notification goes out with Guid.Empty.
            if (patientGuid == default && mediaBaseDto.PatientKey.HasValue)
            {
                // The lookup is given CancellationToken.None, so unlike the publish call it is not
                // tied to the caller's token.
                patientGuid = await _dbQueryProvider.QueryAsync<PatientCompactDto, Guid>(queryable => 
                    queryable.SingleOrDefaultAsync(patient => patient.Key == mediaBaseDto.PatientKey,
                                                    patient => patient.Guid,
                                                    CancellationToken.None),
                    false).ConfigureAwait(false);
            }

            var previewImageChangedNotification = new PreviewImageChangedNotification(patientGuid, mediaBaseDto.Guid, mediaBaseDto.PreviewFilePath);
            await _notificationSendingManager.PublishNotificationAsync(request: new PublishUseCaseNotificationRequest(notification: previewImageChangedNotification, patientGuid: patientGuid), cancellationToken: cancellationToken).ConfigureAwait(false);
        }
    }
}
