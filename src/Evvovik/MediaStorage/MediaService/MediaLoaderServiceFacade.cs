/*
 * Serves stored volumes as read-only streams to remote callers. Every incoming path is first
 * resolved against the media share root and rejected unless it lands inside that root. The data is
 * then opened either as one file through StreamedDcmReader or, for XG volumes, as the ordered
 * slice files listed in the folder's desc.xml. Either stream can be wrapped in on-the-fly gzip
 * compression when the caller asks. The containment check must run before any file is opened, so
 * every public method that touches the file system calls EnsureInsideMediaShare first.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage.MediaService
{
    /// <summary>
    /// One instance handles all calls concurrently, so the object keeps only readonly fields set in
    /// the constructor and no per-call state.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MediaLoaderServiceFacade : IMediaLoaderService
    {
        private readonly IMediaShare _mediaShare;
        private readonly XGVolumeRepository _xgVolumeRepository;

        public MediaLoaderServiceFacade(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare;
            _xgVolumeRepository = new XGVolumeRepository(mediaShare);
        }

        public Stream LoadVolume(string virtualPath, bool compress)
        {
            string fileName = virtualPath;
            // Path.Combine returns virtualPath unchanged when it is rooted, and it keeps any '..'
            // segments, so the containment check below is what keeps the result under the share.
            string filePath = Path.Combine(_mediaShare.UncPath, fileName);
            EnsureInsideMediaShare(filePath, "virtualPath");
            StreamedDcmReader stream = new StreamedDcmReader(filePath);
            if (compress)
            {
                return new GZipOnTheFlyCompressionStream(stream);
            }
            return stream;
        }

        /// <summary>
        /// Throws unless the path refers to a file inside the media share.
        /// </summary>
        private void EnsureInsideMediaShare(string path, string paramName)
        {
            if (!IsInsideFolder(_mediaShare.UncPath, path))
                throw new ArgumentException("The path does not refer to a file inside the media share.", paramName);
        }

        private static bool IsInsideFolder(string basePath, string filePath)
        {
            // A trailing separator is forced so that a sibling folder sharing the prefix does not
            // match. With base \\srv\media, the path \\srv\media2\a.dcm gives no match, while
            // \\srv\media\x\..\a.dcm normalises to \\srv\media\a.dcm and matches. An empty base
            // falls back to the current directory.
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        public string TryGetVolumeMainPath(string virtualPath, string fileType)
        {
            return _xgVolumeRepository.TryGetVolumeMainPath(virtualPath, fileType);
        }
       
        public Stream LoadXGVolume(string volumePath, bool compress)
        {
            // Unlike LoadVolume, volumePath is used as given rather than joined to the share root,
            // so it must already be a full path inside the share.
            EnsureInsideMediaShare(volumePath, "volumePath");
            var sliceFiles = ServerSideXGVolumeProcessing.ParseDescXml(volumePath);
            // Compression of the stored slices is decided from the first slice only; if desc.xml
            // lists no BLOBs, First throws InvalidOperationException.
            var isCompressed = ServerSideXGVolumeProcessing.IsCompressed(sliceFiles.First());

            var stream = new MultiFileStream(sliceFiles, isCompressed);
            if (compress)
            {
                return new GZipOnTheFlyCompressionStream(stream);
            }
            return stream;
        }

        public string GetXGFbpParamsXml(string volumePath)
        {
            EnsureInsideMediaShare(volumePath, "volumePath");
            return ServerSideXGVolumeProcessing.GetFbpParamsXml(volumePath);
        }
    }
}
