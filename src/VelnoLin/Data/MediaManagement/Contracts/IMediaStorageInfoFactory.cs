/*
 * Builds an IMediaStorageInfo from a MediaBaseDto plus content and preview streams with their
 * extensions.
 */
using VelnoLin.Data.Dto;
using System.IO;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    public interface IMediaStorageInfoFactory
    {
        IMediaStorageInfo Create(MediaBaseDto mediaBaseDto, Stream mediaContent, string mediaExtension, Stream previewMediaContent, string previewMediaExtension);
    }
}
