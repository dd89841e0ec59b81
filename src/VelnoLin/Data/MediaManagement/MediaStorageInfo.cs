/*
 * Bundles a media DTO with its original media data and an optional preview, and returns each
 * through an already completed task so callers can await them like asynchronous sources. The
 * constructor rejects a null DTO or original but accepts a null preview. Disposing releases both
 * media objects once and clears every reference, so any later getter call yields a null result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    public sealed class MediaStorageInfo : IMediaStorageInfo
    {
        private bool _disposedValue;
        private MediaBaseDto _mediaBaseDto;
        private MediaData _originalMedia;
        private MediaData _previewMedia;

        public MediaStorageInfo(MediaBaseDto mediaBaseDto, MediaData originalMedia, MediaData previewMedia)
        {
            _mediaBaseDto = mediaBaseDto ?? throw new ArgumentNullException(nameof(mediaBaseDto));
            _originalMedia = originalMedia ?? throw new ArgumentNullException(nameof(originalMedia));
            // A null preview is allowed, and TryGetPreviewMediaAsync then completes with null.
            _previewMedia = previewMedia;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(disposing: true);
        }

        /// <inheritdoc />
        public Task<MediaBaseDto> GetMediaDtoAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(_mediaBaseDto);
        }

        /// <inheritdoc />
        public Task<IMediaData?> GetOriginalMediaAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult((IMediaData?)_originalMedia); 
        }

        /// <inheritdoc />
        public Task<IMediaData?> TryGetPreviewMediaAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult((IMediaData?)_previewMedia);
        }

        void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops, so neither media object is disposed
            // twice.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // The null-conditional calls are needed because the preview may never have
                    // been supplied.
                    _originalMedia?.Dispose();
                    _previewMedia?.Dispose();
                }

                _mediaBaseDto = null!;
                _originalMedia = null!;
                _previewMedia = null!;
                _disposedValue = true;
            }
        }
    }
}
