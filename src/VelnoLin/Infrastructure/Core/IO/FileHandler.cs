using System;
using System.IO;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Creates (empty) files, e.g. the log files that scripts and copy tools append to.
    /// </summary>
    public static class FileHandler
    {
        /// <summary>
        /// Creates the file, and its folder if missing; an existing file is left as it is.
        /// </summary>
        /// <exception cref="FileCreateException">The name is invalid or the file cannot be created.</exception>
        public static void CreateFile(ILocationName fileName)
        {
            if (fileName == null || !fileName.IsValid || fileName.IsFolder)
            {
                throw new FileCreateException("Cannot create file. " + (fileName == null ? "No file name given." : fileName.ToLogMessageInternal()));
            }

            try
            {
                Directory.CreateDirectory(fileName.FolderFullPath);
                var path = Path.Combine(fileName.FolderFullPath, fileName.FileName);
                if (!File.Exists(path))
                {
                    File.Create(path).Dispose();
                }
            }
            catch (Exception ex)
            {
                throw new FileCreateException(ex.ToLogMessage("Error on creating file. {0}", fileName.ToLogMessageInternal()), ex);
            }
        }

        /// <summary>
        /// Creates the file as <see cref="CreateFile(ILocationName)"/>; errorMessage is empty on success.
        /// </summary>
        public static void CreateFile(ILocationName fileName, out string errorMessage)
        {
            try
            {
                CreateFile(fileName);
                errorMessage = string.Empty;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
        }
    }
}
