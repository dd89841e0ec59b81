/*
 * Older folder-list configuration that the migration reads and turns into directory monitors.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.DirectoryMonitoring.Configuration.Migration
{
    public class FileWatcherConfiguration : IVersionableConfiguration
    {        
        public List<FolderConfiguration> FolderCollection { get; set; }

        public string TypeIdentifier => "FileWatcherConfiguration";
    }
}
