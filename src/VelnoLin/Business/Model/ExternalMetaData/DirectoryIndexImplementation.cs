using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelnoLin.Business.Model.ExternalMetaData
{
    internal class DirectoryIndexImplementation
    {
        private readonly List<string> _indexedDirs;
        private readonly List<string> _rootDirectories;

        public DirectoryIndexImplementation()
        {
            _indexedDirs = new List<string>();
            _rootDirectories = new List<string>();
        }

        internal IReadOnlyCollection<string> GetFlatDirectoryFullNames()
        {
            return new List<string>(_indexedDirs);
        }

        internal void AddPath(string path, int depth)
        {
            _indexedDirs.AddRange(BuildIndex(path, depth));
            _rootDirectories.Add(path);
        }

        /// <summary>
        /// A missing root adds nothing. Otherwise the root comes first, then only the folders at
        /// exactly the given depth. Depth 0 gives the root and its children; depth 1 gives the root
        /// and its grandchildren, not the children.
        /// </summary>
        private static IEnumerable<string> BuildIndex(object rootPath, int depth)
        {
            if (!Directory.Exists((string)rootPath))
                return new string[] { };

            return new[] {(string)rootPath}.Concat(GetDirectoriesAtDepth(rootPath, depth)).ToList();
        }
        
        private static IEnumerable<string> GetDirectoriesAtDepth(object rootPath, int depth)
        {
            // A negative depth throws instead of returning an empty result.
            if (depth < 0)
                throw new InvalidOperationException("depth is smaller 0.");

            var dirs = Directory.GetDirectories((string)rootPath);

            if (depth == 0)
                return dirs;
            
            // ToList runs the scan now, not when the result is enumerated.
            return dirs.SelectMany(path => GetDirectoriesAtDepth(path, depth -1)).ToList();
        }

        internal void OnDirectoryDeleted(string fullDirectoryName)
        {
            // Events outside every added root are ignored.
            if (!IsSubdirectoryOfRootPaths(fullDirectoryName))
                return;

            // Removes the deleted folder and every indexed entry below it, ignoring case. This takes
            // out the whole indexed subtree, but not a sibling whose name merely starts the same.
            _indexedDirs.RemoveAll(chachedDir => IsSubdirectory(fullDirectoryName, chachedDir));
        }

        internal void OnDirectoryCreated(string fullDirectoryName)
        {
            if (!IsSubdirectoryOfRootPaths(fullDirectoryName))
                return;
            
            var currentDir = fullDirectoryName;
            // Stops as soon as currentDir is already indexed, compared ignoring case.
            while (!_indexedDirs.Any(directoryName => directoryName.Equals(currentDir, StringComparison.InvariantCultureIgnoreCase)))
            {
                _indexedDirs.Add(currentDir);
                var directoryParent = new DirectoryInfo(currentDir).Parent;
                // A null parent means a filesystem root was reached.
                if (directoryParent == null)
                    return;

                currentDir = directoryParent.FullName;
            }
        }

        private bool IsSubdirectoryOfRootPaths(string fullDirectoryName)
        {
            return _rootDirectories.Any(rootPath => IsSubdirectory(rootPath, fullDirectoryName));
        }

        /// <summary>
        /// This is a case-insensitive prefix check on the strings that must end at a separator, so
        /// C:\ab does not count as a child of C:\a; no other path parsing is done.
        /// </summary>
        private static bool IsSubdirectory(object parent, object child)
        {
            return DirectoryIndex.IsSubdirectory((string) parent, (string) child);
        }
    }
}
