/*
 * Wraps the original stream and, when one is given, the preview stream in MediaData with their
 * extensions, then bundles them with the DTO into a MediaStorageInfo.
 */
using System.IO;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;

namespace VelnoLin.Data.MediaManagement
{
    public class MediaStorageInfoFactory : IMediaStorageInfoFactory
    {
        public IMediaStorageInfo Create(MediaBaseDto mediaBaseDto, Stream mediaContent, string mediaExtension, Stream? previewMediaContent, string previewMediaExtension)
        {
            var originalMedia = new MediaData(mediaContent, mediaExtension);

            // With no preview stream, no preview is built and previewMediaExtension goes unused.
            MediaData? previewMedia = previewMediaContent is null ? null : new MediaData(previewMediaContent, previewMediaExtension);

            return new MediaStorageInfo(mediaBaseDto, originalMedia, previewMedia);
        }
    }
}
