/*
 * Runs file and directory operations on local or network paths, each inside a call to an
 * impersonation invoker built from the constructor's credentials. Simple operations such as
 * existence checks, listing, reading, writing, moving and creating files go through one invoker as
 * lambdas, each with a label naming the operation. Bulk copies and moves go to a separate robocopy
 * invoker. Before any robocopy call, the log file is created through the impersonation invoker.
 * The public methods are thin wrappers over private helpers that add the impersonation call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Infrastructure.Advanced.ShareManagement
{
    public class NetworkShareIoOperations
    {
        private readonly LocationSpecificImpersonationInvoker _impersonationInvoker;
        private readonly LocationSpecificRobocopyImpersonationInvoker _robocopyInvoker;

        /// <summary>
        /// Both invokers get the same logger, credentials and flag, so robocopy work and direct
        /// file-system calls always run under identical impersonation settings.
        /// </summary>
        public NetworkShareIoOperations(ILogger logger, UserCredentials impersonationUserCredentials,
            bool isImpersonationRequired)
        {
            _robocopyInvoker = new LocationSpecificRobocopyImpersonationInvoker(
                logger, impersonationUserCredentials, isImpersonationRequired);
            _impersonationInvoker = new LocationSpecificImpersonationInvoker(
                logger, impersonationUserCredentials, isImpersonationRequired);
        }

       /// <summary>
       /// The log file is created through the impersonation invoker first, and only after that call
       /// returns does the robocopy invoker start the copy. Every robocopy-backed method here
       /// follows this order.
       /// </summary>
       public void CopyDirectory(string sourceDirParam, string destDirParam, ICollection<string> excludesParam,
            bool keepExtraOrAlteredFiles, string logFileFullName)
        {
            CreateFileImpersonated(logFileFullName);
            _robocopyInvoker.CopyDirectory(sourceDirParam, destDirParam, excludesParam, keepExtraOrAlteredFiles,
                logFileFullName);
        }

        public void CreateFile(string fullFileNameLocalOrUncName)
        {
            CreateFileImpersonated(fullFileNameLocalOrUncName);
        }

        /// <summary>
        /// Takes an already built location name, so it skips the string-to-location conversion that
        /// the string overload performs in DoCreateFile.
        /// </summary>
        public void CreateFile(ILocationName fullFileLocationName)
        {
            CreateFileImpersonated(fullFileLocationName);
        }

        public void CopyOrReplaceFiles(string srcFilesRootFolder, string targetRootFolderFullName,
            ICollection<string> filesToCopy, string logFileFullName)
        {
            CreateFileImpersonated(logFileFullName);
            _robocopyInvoker.CopyOrReplaceFiles(srcFilesRootFolder, targetRootFolderFullName,
                filesToCopy, logFileFullName);
        }

        public bool DirectoryExists(string directory)
        {
            return DirectoryExistsImpersonated(directory);
        }

        public void MoveDirectory(string sourceDirectory, string targetDirectory)
        {
            MoveDirectoryImpersonated(sourceDirectory, targetDirectory);
        }

        public IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            return GetDirectoriesImpersonated(path, searchPattern, searchOption);
        }

        public string LoadFileContent(string fullFileName, Encoding encoding)
        {
            // The existence check and the read are two separate impersonated calls.
            Assertion.IsTrue(_impersonationInvoker.Execute(() => File.Exists(fullFileName), "File.Exists"),
                $"Cannot load file: '{fullFileName}', because is does not exist.");
            // A null encoding selects the File.ReadAllText overload without an encoding argument,
            // which detects the encoding from a byte order mark and otherwise reads UTF-8.
            return _impersonationInvoker.Execute(
                () => encoding == null ? File.ReadAllText(fullFileName) : File.ReadAllText(fullFileName, encoding),
                "File.ReadAllText");
        }

        public void MoveAllDirectoriesAndFilesExcept(string sourceDirectory, string targetDirectory,
            IEnumerable<string> excludeDirectoryPatterns, IEnumerable<string> exceptFullFileNames, string logFileFullName)
        {
            CreateFileImpersonated(logFileFullName);
            _robocopyInvoker.MoveAllDirectoriesAndFilesExcept(sourceDirectory, targetDirectory, excludeDirectoryPatterns,
                exceptFullFileNames, logFileFullName);
        }

        public void WriteAllLinesToFile(string fullFileName, IEnumerable<string> lines, Encoding encoding)
        {

            // ToArray is called inside the lambda, so a lazily produced sequence of lines is
            // enumerated while the impersonated call runs.
            _impersonationInvoker.Execute(() => File.WriteAllLines(fullFileName, lines.ToArray(), encoding), "File.WriteAllLines");
        }
        
        private void CreateFileImpersonated(string fullFileName)
        {
            _impersonationInvoker.Execute(() => DoCreateFile(fullFileName), "DoCreateFile");
        }

        private void CreateFileImpersonated(ILocationName locationName)
        {
            _impersonationInvoker.Execute(() => FileHandler.CreateFile(locationName), "FileHandler.CreateFile");
        }

        /// <summary>
        /// Converts the raw path to a location name through the factory, passing false, and then
        /// creates the file through FileHandler.
        /// </summary>
        private static void DoCreateFile(string fullFileName)
        {
            FileHandler.CreateFile(LocationNameFactory.CreateValidLocationName(fullFileName, false));
        }

        /// <summary>
        /// Directory.GetDirectories returns a finished array, so the whole listing, including
        /// subfolders when the search option asks for them, is gathered inside the impersonated
        /// call.
        /// </summary>
        private IEnumerable<string> GetDirectoriesImpersonated(string path, string searchPattern, SearchOption searchOption)
        {
            return _impersonationInvoker.Execute(() => Directory.GetDirectories(path, searchPattern, searchOption),
                "GetDirectoriesImpersonated");
        }

        private bool DirectoryExistsImpersonated(string directory)
        {
            return _impersonationInvoker.Execute(() => Directory.Exists(directory), "Directory.Exists");
        }

        /// <summary>
        /// This method is public and also backs MoveDirectory, so both entry points perform the
        /// same impersonated Directory.Move.
        /// </summary>
        public void MoveDirectoryImpersonated(string sourceDirectory, string targetDirectory)
        {
            _impersonationInvoker.Execute(() => Directory.Move(sourceDirectory, targetDirectory), "Directory.Move");
        }
    }
}
