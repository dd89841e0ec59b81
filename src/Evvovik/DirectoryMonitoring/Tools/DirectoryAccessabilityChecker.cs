using System;
using System.IO;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// Checks against the live file system whether a monitored directory can take the files that the
    /// monitoring writes and deletes there.
    /// </summary>
    internal static class DirectoryAccessabilityChecker
    {
        /// <summary>
        /// Creates and deletes a probe file in the directory; false when either is refused or the
        /// directory is missing.
        /// </summary>
        public static bool HasWritePermissionOnDirectory(string directory)
        {
            var probe = Path.Combine(directory, "." + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
