/*
 * Contract for the migration's file operations: recursive directory copy that records the created
 * folders and copied files, single-file copy, backslash suffixing and date comparison.
 */
using System.Collections.Generic;

namespace ConfigMigration.Contracts
{
    public interface IFileFacade
    {
        void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs, IList<string> folders, IDictionary<string, string> files);
        void CopyFile(string sourcePath, string destinationPath, string filename);
        string EnsurePostfixBackSlash(string path);
        bool CompareFileDate(string sourceFile, string destFile);
    }
}
