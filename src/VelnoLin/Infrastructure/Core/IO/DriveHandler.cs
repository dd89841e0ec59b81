using System;
using System.IO;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Facts about the drive that holds a path. Failures come back as an error message, not as an exception.
    /// </summary>
    public static class DriveHandler
    {
        /// <summary>
        /// Whether the path lies on a drive of the given type (e.g. a fixed drive).
        /// </summary>
        public static bool IsLocatedOnDriveType(LocalPathName path, DriveType driveType, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                return GetDrive(path.ToString()).DriveType == driveType;
            }
            catch (Exception e)
            {
                errorMessage = $"Cannot get the drive of '{path}'. {e.Message}";
                return false;
            }
        }

        /// <summary>
        /// The free space, in GB, that the current user may use on the drive of the path.
        /// </summary>
        public static double GetAvailableFreeSpace(string path, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                return GetDrive(path).AvailableFreeSpace / (1024.0 * 1024.0 * 1024.0);
            }
            catch (Exception e)
            {
                errorMessage = $"Cannot get the free space of the drive of '{path}'. {e.Message}";
                return 0;
            }
        }

        private static DriveInfo GetDrive(string path)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
        }
    }
}
