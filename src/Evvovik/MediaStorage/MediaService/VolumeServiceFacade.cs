using System;
using System.IO;
using System.IO.Compression;
using System.ServiceModel;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools;

namespace Evvovik.MediaStorage.MediaService
{
    /// <summary>
    /// WCF facade of the volume service over the media loader of the media share: volumes are
    /// streamed from the share (compressed on the fly when asked to) and uploaded volumes are
    /// written to it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class VolumeServiceFacade : IVolumeService, IVolumeLoadSaveService
    {
        private readonly IMediaShare _mediaShare;
        private readonly MediaLoaderServiceFacade _mediaLoader;

        public VolumeServiceFacade(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare;
            _mediaLoader = new MediaLoaderServiceFacade(mediaShare);
        }

        public Stream LoadVolume(string path, int volumeID, CompressionMode compressionMode)
        {
            return _mediaLoader.LoadVolume(path, compressionMode == CompressionMode.Compress);
        }

        /// <summary>
        /// Writes the uploaded voxel data to its virtual path inside the media share.
        /// </summary>
        public void SaveVolume(VolumeUploadMessage volumeUploadMessage)
        {
            var root = Path.GetFullPath(_mediaShare.UncPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var filePath = Path.GetFullPath(Path.Combine(root, volumeUploadMessage.Metadata.virtualPath));
            if (!filePath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The path does not refer to a file inside the media share.", nameof(volumeUploadMessage));

            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (var file = File.Create(filePath))
            {
                volumeUploadMessage.VoxelData.CopyTo(file);
            }
        }

        public Stream LoadXGVolume(string volumePath, int volumeID, CompressionMode compressionMode)
        {
            return _mediaLoader.LoadXGVolume(volumePath, compressionMode == CompressionMode.Compress);
        }

        public Stream LoadVolume(string path, bool compress) => _mediaLoader.LoadVolume(path, compress);

        public Stream LoadXGVolume(string volumePath, bool compress) => _mediaLoader.LoadXGVolume(volumePath, compress);

        public string TryGetVolumeMainPath(string virtualPath, string fileType)
        {
            return _mediaLoader.TryGetVolumeMainPath(virtualPath, fileType);
        }

        public string GetXGFbpParamsXml(string volumePath)
        {
            return _mediaLoader.GetXGFbpParamsXml(volumePath);
        }
    }
}
