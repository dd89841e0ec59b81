using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Data.Management.File
{
    /// <summary>
    /// The file storage of the media share: a virtual path (relative, with backslashes, as the location builder makes
    /// it, e.g. "P_0001\P_000123\000000042_RasterImage") names a file below the share's root; a rooted path is taken as
    /// it is. Folder creation and deletion are reported through <see cref="IDirectoryWatcher"/>.
    /// </summary>
    public class VirtualStorage : FileStorage
    {
        private readonly IMediaShare _mediaShare;
        private readonly IVirtualStorageLocationProvider _locationProvider;

        public VirtualStorage(IMediaShare mediaShare, IVirtualStorageLocationProvider locationProvider, ILoggerService loggerService)
            : base(loggerService)
        {
            _mediaShare = mediaShare;
            _locationProvider = locationProvider;
        }

        /// <summary>
        /// The absolute path of a virtual path on the media share.
        /// </summary>
        public string GetAbsolutePath(string virtualPath)
        {
            return Path.Combine(_mediaShare.UncPath, virtualPath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The virtual path under which the file of a media, patient or finding DTO is stored.
        /// </summary>
        public string GetVirtualPath(DtoBase dto)
        {
            return _locationProvider.GetMediaVirtualStorageLocation(dto);
        }

        /// <summary>
        /// The bytes free for the current user on the drive of the media share.
        /// </summary>
        public ulong GetAvailiableSpace()
        {
            return (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_mediaShare.UncPath))).AvailableFreeSpace;
        }

        public override bool FileExists(string filePath) => base.FileExists(GetAbsolutePath(filePath));

        public override FileStream LoadFile(string filePath) => base.LoadFile(GetAbsolutePath(filePath));

        public override byte[] Load(string filePath) => base.Load(GetAbsolutePath(filePath));

        public override Task SaveFileAsync(Stream stream, string filePath, CancellationToken cancellationToken = default)
            => base.SaveFileAsync(stream, GetAbsolutePath(filePath), cancellationToken);

        public override void DeleteFile(string filePath) => base.DeleteFile(GetAbsolutePath(filePath));

        public override void DeleteDirectory(string absoluteDirPath, bool includeSubDir = true)
            => base.DeleteDirectory(GetAbsolutePath(absoluteDirPath), includeSubDir);

        public override long GetFileSize(string filePath) => base.GetFileSize(GetAbsolutePath(filePath));

        public override void CopyFile(string sourceFileLocation, string destinationFilePath, bool overwriteIfExist = false)
            => base.CopyFile(GetAbsolutePath(sourceFileLocation), GetAbsolutePath(destinationFilePath), overwriteIfExist);

        public override void CopyDirectory(string sourceFullPath, string destinationFullPath, bool copySubDirs, bool overwriteIfExists = false)
            => base.CopyDirectory(GetAbsolutePath(sourceFullPath), GetAbsolutePath(destinationFullPath), copySubDirs, overwriteIfExists);
    }
}
