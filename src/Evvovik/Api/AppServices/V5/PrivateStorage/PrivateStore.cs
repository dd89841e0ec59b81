/*
 * Gives key-based file and directory storage under a fixed PrivateStorage folder on the media
 * share. Each public method validates the key, then resolves it either to a share-relative path
 * for the chunk repository or to a full file-system path for existence checks and directory work.
 * Files are read, written and deleted through IChunkRepository, while directories are created,
 * listed and deleted directly on disk. TryList applies only the inside-root check, not the format
 * check.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Api.AppServices.V5.PrivateStorage
{
    public class PrivateStore
    {
        private const string RootPath = "PrivateStorage";
        private readonly IChunkRepository _chunkRepository;
        private readonly string _pdataPath;

        /// <summary>
        /// Fails at construction if the share directory is missing, so no instance exists without a
        /// reachable root.
        /// </summary>
        public PrivateStore(IChunkRepository chunkRepository, IMediaShare mediaShare)
        {
            _chunkRepository = chunkRepository;
            _pdataPath = mediaShare.UncPath;

            if (!Directory.Exists(_pdataPath))
            {
                throw new Exception("PDATA dir does not exist: " + _pdataPath);
            }
        }

        /// <summary>
        /// Returns null when no file exists at the key. If the key names a directory, File.Exists
        /// is false, so that also returns null.
        /// </summary>
        public Stream TryLoad(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);
            AssertPathIsInsideRoot(relativePath);
            if (!File.Exists(GetFullPath(relativePath)))
            {
                return null;
            }
            return _chunkRepository.LoadChunk(GetRelativePath(relativePath));
        }

        /// <summary>
        /// With no stream the key is treated as a directory and created, including missing parents;
        /// with a stream the chunk repository writes the file.
        /// </summary>
        public async Task Save(string relativePath, Stream stream = null)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);
            AssertPathIsInsideRoot(relativePath);

            if (stream == null)
            {
                Directory.CreateDirectory(GetFullPath(relativePath));
            }
            else
            {
                await _chunkRepository.SaveChunkAsync(GetRelativePath(relativePath), stream).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A file is removed through the repository, a directory is removed recursively with
        /// everything in it, and a key matching neither throws.
        /// </summary>
        public void Delete(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);
            AssertPathIsInsideRoot(relativePath);
            var fullPath = GetFullPath(relativePath);
            if (File.Exists(fullPath))
            {
                _chunkRepository.DeleteChunk(GetRelativePath(relativePath));
            }
            else if (Directory.Exists(fullPath))
            {
                Directory.Delete(fullPath, true);
            }
            else
            {
                throw new DirectoryNotFoundException("No directory or file exist for relative path: " + relativePath);
            }
        }

        public DirectoryInfo TryList(string relativePath)
        {
            AssertPathIsInsideRoot(relativePath);
            var directoryInfo = new DirectoryInfo(GetFullPath(relativePath));
            if (directoryInfo.Exists)
            {
                return directoryInfo;
            }

            return null;
        }

        /// <summary>
        /// Share-relative form used by the chunk repository, e.g. "a\b.bin" becomes
        /// "PrivateStorage\a\b.bin".
        /// </summary>
        private static string GetRelativePath(string relativePath)
        {
            return Path.Combine(RootPath, relativePath);
        }

        private string GetFullPath(string relativePath)
        {
            return Path.Combine(_pdataPath, GetRelativePath(relativePath));
        }

        /// <summary>
        /// Normalizes both paths and requires the key's full path to start with the root plus one
        /// trailing separator. The separator stops a sibling such as "PrivateStorage2" from
        /// matching. A rooted key like "C:\x" makes Path.Combine drop the root part, so its full
        /// path fails this check. The comparison ignores case.
        /// </summary>
        private void AssertPathIsInsideRoot(string relativePath)
        {
            if (relativePath != null && relativePath.Contains(".."))
            {
                throw new Exception(@"Key must not contain '..'");
            }

            var rootPath = Path.GetFullPath(Path.Combine(_pdataPath, RootPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(GetFullPath(relativePath));
            if (!fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Key must point inside the private storage: " + relativePath);
            }
        }

        /// <summary>
        /// Checks are made in order, so an empty key, illegal characters, a leading or trailing
        /// backslash, or ".." each throw before any path is built. Surrounding spaces are trimmed
        /// only for the backslash and ".." checks.
        /// </summary>
        private static void AssertRelativePathIsInCorrectFormat(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath))
            {
                throw new Exception("Key must not be empty.");
            }

            if (relativePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                throw new Exception("Key contains illegal characters: " + relativePath);
            }

            if (relativePath.Trim().StartsWith("\\"))
            {
                throw new Exception(@"Key must not start with '\'");
            }

            if (relativePath.Trim().EndsWith("\\"))
            {
                throw new Exception(@"Key must not end with '\'");
            }

            if (relativePath.Trim().Contains(".."))
            {
                throw new Exception(@"Key must not contain '..'");
            }
        }
    }
}
