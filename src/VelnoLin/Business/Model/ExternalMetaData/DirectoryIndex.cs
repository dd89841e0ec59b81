/*
 * Maintains a flat list of directory paths beneath registered root paths. AddPath scans a root
 * once to a fixed depth. After that, the directory watcher's create and delete events update the
 * list, but only for paths that lie under a registered root. Every member that touches the two
 * lists locks the same instance, and readers receive a snapshot copy.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.IO;

namespace VelnoLin.Business.Model.ExternalMetaData
{
    class DirectoryIndex
    {
        /// <summary>
        /// Flat list of indexed full paths, compared case-insensitively on create; it holds
        /// duplicates if the same root is added twice.
        /// </summary>
        private readonly List<string> _indexedDirs;
        /// <summary>
        /// Roots passed to AddPath; they decide which watcher events are handled at all.
        /// </summary>
        private readonly List<string> _rootDirectories;

        public DirectoryIndex(IDirectoryWatcher directoryWatcher)
        {
            _indexedDirs = new List<string>();
            _rootDirectories = new List<string>();

            directoryWatcher.DirectoryCreated += OnDirectoryCreated;
            directoryWatcher.DirectoryDeleted += OnDirectoryDeleted;
        }

        /// <summary>
        ///  Gibt alle gecachten Verzeichnisse zurück
        /// </summary>
        public IReadOnlyCollection<string> GetFlatDirectoryFullNames()
        {
            lock (this)
            {
                //gib eine Kopie zurück, es koennte sich waehrend der Iteration etwas aendern
                return new List<string>(_indexedDirs);
            }
        }

        public void AddPath(string path,int depth)
        {
            lock (this)
            {
                _indexedDirs.AddRange(BuildIndex(path, depth));
                _rootDirectories.Add(path);
            }
        }

        private static IEnumerable<string> BuildIndex(string rootPath, int depth)
        {
            // A missing root adds nothing to the index, yet AddPath still registers it as a root,
            // so later create events beneath it are picked up.
            if (!Directory.Exists(rootPath))
                return new string[] {};

            return new[] { rootPath }.Concat(GetDirectoriesAtDepth(rootPath, depth)).ToList();
        }

        /// <summary>
        /// Returns only directories exactly depth+1 levels below rootPath and skips intermediate
        /// levels: depth 1 from C:\r yields C:\r\a\x but not C:\r\a.
        /// </summary>
        private static IEnumerable<string> GetDirectoriesAtDepth(string rootPath, int depth)
        {
            if (depth < 0)
                throw new System.InvalidOperationException("depth is smaller 0.");

            var directoriesAtDepth = Directory.GetDirectories(rootPath);
            if (depth == 0)
                return directoriesAtDepth;

            return directoriesAtDepth.SelectMany(path => GetDirectoriesAtDepth(path, depth-1)).ToList();
        }

        private void OnDirectoryDeleted(string fullDirectoryName)
        {
            lock (this)
            {
                if (!IsSubdirectoryOfRootPaths(fullDirectoryName))
                    return;

                // Deleting C:\a\b removes C:\a\b and every folder below it, but not C:\a\bc.
                _indexedDirs.RemoveAll(chachedDir => IsSubdirectory(fullDirectoryName, chachedDir));
            }
        }

        private void OnDirectoryCreated(string fullDirectoryName)
        {
            lock (this)
            {
                if (!IsSubdirectoryOfRootPaths(fullDirectoryName))
                    return;

                // Walks upward, adding the new directory and each missing ancestor, until it
                // reaches a path that is already indexed or the filesystem root. Creating C:\r\a\b
                // with only C:\r indexed adds C:\r\a\b and C:\r\a.
                var currentDir = fullDirectoryName;
                while (true)
                {
                    var cachedDirExists = _indexedDirs.Any(directoryName => directoryName.Equals(currentDir, System.StringComparison.InvariantCultureIgnoreCase));
                    if (cachedDirExists)
                        return;

                    _indexedDirs.Add(currentDir);

                    var parent = new DirectoryInfo(currentDir).Parent;
                    if (parent == null)
                        return;

                    currentDir = parent.FullName;
                }
            }
        }

        private bool IsSubdirectoryOfRootPaths(string fullDirectoryName)
        {
            return _rootDirectories.Any(rootPath => IsSubdirectory(rootPath, fullDirectoryName));
        }

        internal static bool IsSubdirectory(string parent, string child)
        {
            // The prefix must end at a separator, so C:\ab does not count as a child of C:\a.
            var trimmedParent = parent.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!child.StartsWith(trimmedParent, System.StringComparison.InvariantCultureIgnoreCase))
                return false;
            // Trailing separators were trimmed, so parent C:\a\ and child C:\a count as the same
            // directory.
            if (child.Length == trimmedParent.Length)
                return true;
            var next = child[trimmedParent.Length];
            return next == Path.DirectorySeparatorChar || next == Path.AltDirectorySeparatorChar;
        }
    }
}
