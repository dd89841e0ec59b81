/*
 * Lists private storage as a tree in which each DirectoryList holds its files and its nested
 * directories.
 */
using System;

namespace Evvovik.Api.AppServices.V2.Types.PrivateStorage
{
    /// <summary>
    /// Shares its name with System.IO.FileInfo, so code importing both namespaces must qualify it.
    /// </summary>
    public class FileInfo
    {
        public string Name { get; set; }
        public long SizeInBytes { get; set; }
        public DateTime CreationTime { get; set; }
        public string GetUrl { get; set; }
    }

    public class DirectoryList
    {
        public string Name { get; set; }
        public FileInfo[] Files { get; set; }
        public DirectoryList[] Directories { get; set; }
    }
}
