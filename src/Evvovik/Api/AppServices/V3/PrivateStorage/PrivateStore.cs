using System;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;
namespace Evvovik.Api.AppServices.V3.PrivateStorage
{
    /// <summary>
    /// The private storage is a file storage based on a directory and secured by ACLs.
    /// </summary>
    public class PrivateStore
    {
        /// <summary>
        /// Every key is resolved under this subfolder of the media share.
        /// </summary>
        private const string RootPath = "PrivateStorage";

        private readonly IChunkRepository _chunkRepository;
        private readonly string _pdataPath;

        public PrivateStore(IChunkRepository chunkRepository, IMediaShare mediaShare)
        {
            _chunkRepository = chunkRepository;
            _pdataPath = mediaShare.UncPath;

            // The share must exist when the store is built, so a missing share fails at
            // construction rather than on the first request.
            if (!Directory.Exists(_pdataPath))
                throw new Exception("PDATA dir does not exist: " + _pdataPath);
        }

        /// <summary>
        /// Tries to load the file for the given relative path.
        /// </summary>
        /// <param name="relativePath">The file's relative path.</param>
        /// <returns>The stream to consume or null is the file does not exist.</returns>
        public Stream TryLoad(string relativePath)
        {
            // The format check comes first so that GetFullPath in the root check never sees
            // invalid characters.
            AssertRelativePathIsInCorrectFormat(relativePath);
            AssertPathIsInsideRoot(relativePath);

            var fullPath = GetFullPath(relativePath);

            if (!File.Exists(fullPath))
                return null;

            // The chunk repository takes paths relative to the share, which is why GetRelativePath
            // is used here and not the full path.
            return _chunkRepository.LoadChunk(GetRelativePath(relativePath));
        }

        /// <summary>
        /// Adds a new file or directory.
        /// </summary>
        /// <param name="relativePath">The relative path of the new file.</param>
        /// <param name="stream">An optional file stream. If not given, a directory will be created instead.</param>
        public async Task Save(string relativePath, Stream stream = null)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);
            AssertPathIsInsideRoot(relativePath);

            // A null stream means "create a directory"; CreateDirectory does nothing if the
            // directory already exists.
            if (stream == null)
                Directory.CreateDirectory(GetFullPath(relativePath));
            else
                await _chunkRepository.SaveChunkAsync(GetRelativePath(relativePath), stream).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a file or directory.
        /// </summary>
        /// <param name="relativePath">The relative path of the file or directory.</param>
        public void Delete(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);
            AssertPathIsInsideRoot(relativePath);
            var fullPath = GetFullPath(relativePath);

            if (File.Exists(fullPath))
            {
                _chunkRepository.DeleteChunk(GetRelativePath(relativePath));
                return;
            }

            if (Directory.Exists(fullPath))
            {
                // Directories are deleted recursively, together with their content.
                Directory.Delete(fullPath, true);
                return;
            }

            throw new DirectoryNotFoundException("No directory or file exist for relative path: " + relativePath);
        }

        /// <summary>
        /// Tries to list a folder with its containing directories and files.
        /// </summary>
        /// <param name="relativePath">The relative folder path.</param>
        public DirectoryInfo TryList(string relativePath)
        {
            // Only the root check applies here, so an empty or null key lists the storage root.
            AssertPathIsInsideRoot(relativePath);

            var folderInfo = new DirectoryInfo(GetFullPath(relativePath));

            if (folderInfo.Exists)
                return folderInfo;

            return null;
        }

        private static string GetRelativePath(string relativePath)
        {
            return Path.Combine(RootPath, relativePath ?? string.Empty);
        }

        private string GetFullPath(string relativePath)
        {
            return Path.Combine(_pdataPath, GetRelativePath(relativePath));
        }

        private void AssertPathIsInsideRoot(string relativePath)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var rootFullPath = Path.GetFullPath(Path.Combine(_pdataPath, RootPath)).TrimEnd(separators);
            var fullPath = Path.GetFullPath(GetFullPath(relativePath)).TrimEnd(separators);

            // Comparing against the root plus a separator stops a sibling such as
            // "PrivateStorageX" from passing the prefix test.
            if (!fullPath.Equals(rootFullPath, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(rootFullPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new Exception("Key must point into the private storage: " + relativePath);
        }

        private static void AssertRelativePathIsInCorrectFormat(string relativePath)
        {
            if (String.IsNullOrWhiteSpace(relativePath))
                throw new Exception("Key must not be empty.");

            if (relativePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                throw new Exception("Key contains illegal characters: " + relativePath);

            // A leading backslash would make Path.Combine treat the key as rooted and drop the
            // base path.
            if (relativePath.Trim().StartsWith("\\"))
                throw new Exception("Key must not start with '\\'");

            if (relativePath.Trim().EndsWith("\\"))
                throw new Exception("Key must not end with '\\'");

            // The ".." check rejects any key that contains it, including file names like "a..b".
            if (relativePath.Trim().Contains(".."))
                throw new Exception("Key must not contain '..'");
        }
    }
}
