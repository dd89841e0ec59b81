/*
 * Moves the older folder list into directory monitor entries in the station-specific
 * configuration. Migrate reads the current configuration first and stops if it already has a
 * monitor list. Otherwise it reads the older configuration, maps each folder to a monitor and
 * stores the updated current configuration through the same service.
 */
using System;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.DirectoryMonitoring.Configuration.Migration
{
    internal class FileWatcherConfigurationMigration
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;

        public FileWatcherConfigurationMigration(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _fenterixConfiguration = fenterixConfiguration;
        }

        public void Migrate()
        {
            var directoryMonitoringConfiguration = _fenterixConfiguration.LoadStationSpecificConfigurationFor<DirectoryMonitoringConfiguration>();
            // Any non-null list, even an empty one, counts as already migrated, so existing
            // monitors are never replaced.
            if (directoryMonitoringConfiguration.Monitors != null)
            {
                return;
            }
            var configuration = _fenterixConfiguration.LoadStationSpecificConfigurationFor<FileWatcherConfiguration>();
            // Nothing is stored when there is no older data.
            if (configuration == null || configuration.FolderCollection == null)
            {
                return;
            }

            // Each monitor gets a new Guid, not the folder's stored one, and ExtensionsString is
            // not carried over.
            directoryMonitoringConfiguration.Monitors = configuration.FolderCollection
                .Select(f => new DirectoryMonitorConfiguration
                {
                    Guid = Guid.NewGuid(),
                    Name = f.Name,
                    Directory = f.Value,
                    Icon = f.Icon,
                    IncludeSubfolders = f.IncludeSubfolders,
                    DeleteSourceFiles = f.DeleteSourceFiles,
                    InteractiveAssociation = f.InteractiveAssociation,
                    FileExtensions = f.FileExtensions
                }).ToList();

            _fenterixConfiguration.StoreStationSpecificConfigurationFor(directoryMonitoringConfiguration);
        }
    }
}
