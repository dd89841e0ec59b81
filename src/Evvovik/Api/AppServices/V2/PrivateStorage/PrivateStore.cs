namespace Evvovik.Api.AppServices.V2.PrivateStorage
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using VelnoLin.Data.Management.Contracts;
    using VelnoLin.Tools;

    /// <summary>
    /// Privater Stream Speicher auf dem Server.
    /// </summary>
    public class PrivateStore
    {
        /// <summary>
        ///     Der Basispfad des privaten Stream Speichers auf dem Server.
        /// </summary>
        private const string RootPath = "PrivateStorage";

        private readonly IChunkRepository _chunkRepository;
        private readonly string _pdataPath;

        /// <summary>
        ///     Konstruktor.
        /// </summary>
        /// <param name="chunkRepository">Lokale oder globale Chunk-Repository</param>
        /// <param name="mediaShare">Das Share mit den Pfaden zu den DATA und PDATA Verzeichnissen</param>
        public PrivateStore(IChunkRepository chunkRepository, IMediaShare mediaShare)
        {
            _chunkRepository = chunkRepository;
            _pdataPath = mediaShare.UncPath;
            // Fails when the service is constructed if the share path is not reachable, rather
            // than on the first request.
            if (!Directory.Exists(_pdataPath))
            {
                throw new Exception("PDATA dir does not exist: " + _pdataPath);
            }
        }

        /// <summary>
        ///     Läd bzw. erstellt Stream und full path zu dem Speicher.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad.</param>
        /// <returns>Der Stream der gewünschten Daten.</returns>
        /// <exception cref="System.ArgumentException">Prüfungen gegen Key.</exception>
        public Stream TryLoad(string relativePath)
        {
            // The existence check uses the full UNC path, but loading goes through the chunk
            // repository with the path relative to the share.
            AssertRelativePathIsInCorrectFormat(relativePath);

            if (!File.Exists(GetFullPath(relativePath)))
            {
                return null;
            }

            return _chunkRepository.LoadChunk(GetRelativePath(relativePath));
        }

        /// <summary>
        ///     Speicherung von Stream und full path in dem Speicher.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad.</param>
        /// <param name="stream">Der zu speichernde Stream.</param>
        public async Task Save(string relativePath, Stream stream = null)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            // No stream means creating a directory; CreateDirectory also creates missing parents
            // and does nothing if it already exists.
            if (stream == null)
            {
                Directory.CreateDirectory(GetFullPath(relativePath));
            }
            else
            {
                // ConfigureAwait(false) so the continuation does not need the request context.
                await _chunkRepository.SaveChunkAsync(GetRelativePath(relativePath), stream).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     Löscht den full path in der Speicher.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad der zu erzeugenden Daten.</param>
        /// <exception cref="System.IO.DirectoryNotFoundException">
        ///     Wenn zu dem full path kein Verzeichnis oder Datei besteht wird ein DirectoryNotFoundException geworfen.
        /// </exception>
        public void Delete(string relativePath)
        {
            AssertRelativePathIsInCorrectFormat(relativePath);

            var path = GetFullPath(relativePath);
            // Files go through the chunk repository, directories are deleted recursively on disk
            // with all their content; anything else throws DirectoryNotFoundException, which the
            // facade turns into 404.
            if (File.Exists(path))
            {
                _chunkRepository.DeleteChunk(GetRelativePath(relativePath));
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else
            {
                throw new DirectoryNotFoundException("No directory or file exist for relative path: " + relativePath);
            }
        }

        /// <summary>
        ///     Listet den full path im Speicher auf.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad.</param>
        /// <returns>Falls es den aufgelisteten Pfad im Speicher existiert, wird eine Übersicht mit DirectoryInfo's gegeben, ansonsten null.</returns>
        public DirectoryInfo TryList(string relativePath)
        {
            // Instead of the format checks used elsewhere, listing only rejects ".." and rooted
            // paths and answers them with null, so the caller falls back to a file lookup. A null
            // path lists the store root.
            if (relativePath != null && (relativePath.Contains("..") || Path.IsPathRooted(relativePath.Trim())))
            {
                return null;
            }

            var directoryInfo = new DirectoryInfo(GetFullPath(relativePath ?? string.Empty));
            if (directoryInfo.Exists)
            {
                return directoryInfo;
            }

            return null;
        }

        /// <summary>
        ///     Gibt den relativen Pfad in den Speicher zurück.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad.</param>
        /// <returns>Relativpfad gebreit schneidert durch den Filesystignamen.</returns>
        private static string GetRelativePath(string relativePath)
        {
            // All keys are placed under the fixed "PrivateStorage" folder; for example "ns\a.txt"
            // becomes "PrivateStorage\ns\a.txt".
            return Path.Combine(RootPath, relativePath);
        }

        /// <summary>
        ///     Gibt den absoluten Pfad in den Speicher zurück.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad.</param>
        /// <returns>Absolutpfad gebreit schneidert durch den Filesystignamen.</returns>
        private string GetFullPath(string relativePath)
        {
            return Path.Combine(_pdataPath, GetRelativePath(relativePath));
        }

        /// <summary>
        ///     Prüf auf Einhaltung des relativen Pfad.
        /// </summary>
        /// <param name="relativePath">Der relative Pfad.</param>
        /// <exception cref="System.Exception">
        ///     Wenn der relative Pfad leer, Ungültige Charactere im relativen Pfad, Pfad beginnt mit einem
        ///     Backslash, Pfad ist ein absoluter Pfad oder Pfad endet mit einem Backslash.
        /// </exception>
        private static void AssertRelativePathIsInCorrectFormat(string relativePath)
        {
            // Checks run on the trimmed path, except the invalid-character test, which checks the
            // raw string.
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
                throw new Exception("Key must not start with '\\'");
            }

            if (Path.IsPathRooted(relativePath.Trim()))
            {
                throw new Exception("Key must not be a rooted path: " + relativePath);
            }

            if (relativePath.Trim().EndsWith("\\"))
            {
                throw new Exception("Key must not end with '\\'");
            }

            // Rejects any "..", including inside names like "a..b".
            if (relativePath.Trim().Contains(".."))
            {
                throw new Exception("Key must not contain '..'");
            }
        }
    }
}
