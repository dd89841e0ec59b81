using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace VelnoLin.Tools.Extensions
{
    public static class PathExtensions
    {
        /// <summary>
        /// Gets the short path name without VisualBasic. 
        /// </summary>
        /// <param name="path">The path name of the file or directory.</param>
        /// <returns>The short form of a specified path.</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetShortPathName(string path, StringBuilder shortPath, int shortPathLength);

        /// <summary>
        /// Gets the long path name without VisualBasic. 
        /// </summary>
        /// <param name="shortPath"></param>    
        /// <param name="longPath"></param>
        /// <param name="longPathLength"></param>
        /// <returns>The long form of a specified path.</returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetLongPathName(string shortPath, StringBuilder longPath, int longPathLength);

        /// <summary>
        /// Returns the path as a short path name.
        /// </summary>
        /// <param name="longPath">The path name to shorten.</param>
        /// <returns>The short form of a specified path.</returns>
        public static string ToShortPathName(this string longPath)
        {
            // Room for the path plus the terminator; a short form is never longer than its long
            // form, so one call is enough.
            var buffer = new StringBuilder(longPath.Length + 1);

            // A zero return means the call failed, for example when the path does not exist, and
            // the input comes back unchanged.
            if (GetShortPathName(longPath, buffer, buffer.Capacity) == 0)
                return longPath;
            
            return buffer.ToString();
        }

        /// <summary>
        /// Returns the path as a long path name.
        /// </summary>
        /// <param name="shortPath">The path name to convert</param>
        /// <returns>The long form of the specified path.</returns>
        public static string ToLongPathName(this string shortPath)
        {
            // Fixed room of 1024 characters; a long form needing more makes the call fail or
            // return a size, and a failure gives back the input.
            var buffer = new StringBuilder(1024);
            if (GetLongPathName(shortPath, buffer, buffer.Capacity) == 0)
                return shortPath;

            return buffer.ToString();
        }

        /// <summary>
        /// Constructs a relative path from absolute path based on the given path.
        /// </summary>
        /// <param name="fromPath">The base path which the resulting path is relative to.</param>
        /// <param name="toPath">Path leading to the file or folder to be made relative.</param>
        /// <returns>The relative path to the specified path.</returns>
        public static string MakeRelativeTo(this string fromPath, string toPath)
        {
            if (string.IsNullOrWhiteSpace(fromPath))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(fromPath));

            if (string.IsNullOrWhiteSpace(toPath))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(toPath));

            // Uri treats a path without a trailing separator as a file, so relative results would
            // drop the last folder; both ends get one when they look like folders.
            var fromUri = new Uri(AppendDirectorySeparatorChar(fromPath));
            var toUri = new Uri(AppendDirectorySeparatorChar(toPath));

            // Different schemes cannot be related, so the target is returned as given.
            if (fromUri.Scheme != toUri.Scheme)
                return toPath;

            var relativeUri = fromUri.MakeRelativeUri(toUri);
            // MakeRelativeUri escapes characters such as spaces as %20; unescaping gives plain
            // path text back.
            var relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            // Uri output uses forward slashes; file paths are switched to the platform separator.
            if (string.Equals(toUri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            // Removes the separator added above so a folder target given without one comes back
            // without one.
            if (PathIsDirectoryAndEndsWithNoDirectorySeparator(toPath))
                relativePath = relativePath.TrimEnd(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            return relativePath;
        }

        /// <summary>
        /// Validates whether path is below directory path.
        /// </summary>
        /// <param name="path">Path to check against.</param>
        /// <param name="baseDirPath">Directory path to check against.</param>
        /// <returns>Whether the path is below the directory path.</returns>
        public static bool IsSubPathOf(this string path, string baseDirPath)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(path));

            if (string.IsNullOrWhiteSpace(baseDirPath))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(baseDirPath));

            // Both sides end in a separator so that C:\a\bc is not counted as inside C:\a\b; a
            // folder also counts as inside itself.
            var normalizedPath = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
                .WithEnding($"{Path.DirectorySeparatorChar}");

            var normalizedBasePath = baseDirPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
                .WithEnding($"{Path.DirectorySeparatorChar}");

            // Comparison ignores case, matching Windows file names, and resolves relative parts
            // against the current directory.
            return Path.GetFullPath(normalizedPath).StartsWith(Path.GetFullPath(normalizedBasePath), StringComparison.OrdinalIgnoreCase);
        }

        private static string AppendDirectorySeparatorChar(object path)
        {
            return PathIsDirectoryAndEndsWithNoDirectorySeparator(path)
                ? (string)path + Path.DirectorySeparatorChar
                : (string)path;
        }

        /// <summary>
        /// Treats any path without an extension as a folder, so a folder named with a dot counts as
        /// a file.
        /// </summary>
        private static bool PathIsDirectoryAndEndsWithNoDirectorySeparator(object path)
        {
            return !Path.HasExtension((string)path) && !((string)path).EndsWith(Path.DirectorySeparatorChar.ToString());
        }
    }
}
