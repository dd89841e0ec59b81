/*
 * Checks directory monitor settings and returns the first error as a localized resource string, or
 * an empty string when the settings are valid. ValidateMonitors runs ValidateMonitor over every
 * monitor against the whole set. ValidateMonitor chains the duplicate, name, static directory and
 * extension checks. ValidateMonitoredDirectoryForUserInteraction adds the file-system checks that
 * the editing view model uses.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using VelnoLin.Tools;
using Evvovik.DirectoryMonitoring.Tools;
using PropResources = Evvovik.FileWatch.Resources.Properties.Resources;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    internal class MonitoringConfigurationValidator
    {
        /// <summary>
        /// Supplies the UNC path that a monitored directory may not equal.
        /// </summary>
        private readonly IMediaShare _mediaShare;

        public MonitoringConfigurationValidator(IMediaShare mediaShare)
        {
            _mediaShare = mediaShare;
        }

        public string ValidateMonitors(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            // Monitors are checked in order and the first non-empty message wins. FirstOrDefault
            // yields null when all pass, and ?? turns that into an empty string.
            return (from directoryMonitorConfiguration in monitors.ToList()
                    let error = ValidateMonitor(directoryMonitorConfiguration, monitors)
                    where error != string.Empty
                    select error).FirstOrDefault() ?? string.Empty;
        }

        public string ValidateMonitor(DirectoryMonitorConfiguration monitor, IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            // A duplicate is another monitor with a different Guid and the same Name, so a monitor
            // never clashes with itself. This check runs before the empty-name check.
            if (monitors.Any(m => m.Guid != monitor.Guid && m.Name == monitor.Name))
                return PropResources.DuplicateName;

            var nameValidationResult = ValidateDirectoryMonitorName(monitor.Name);
            if (!string.IsNullOrEmpty(nameValidationResult))
                return nameValidationResult;

            var monitoredDirectoryValidationResult = ValidateMonitoredDirectory(monitor.Directory);
            if (!string.IsNullOrEmpty(monitoredDirectoryValidationResult))
                return monitoredDirectoryValidationResult;

            // Reached only after the name and directory checks pass; a monitor with no file
            // extensions gets the entity-level error.
            if (monitor.FileExtensions.Count == 0)
                return PropResources.EntityLevelValidationError;

            return string.Empty;
        }

        public string ValidateDirectoryMonitorName(string monitorName)
        {
            if (string.IsNullOrEmpty(monitorName))
                return PropResources.NameCanNotBeEmpty;

            return string.Empty;
        }

        public string ValidateMonitoredDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory))
                return PropResources.SelectFolderCanNotBeEmpty;

            // The literal is two backslashes, the UNC prefix, so a path such as \\server\share is
            // rejected here.
            if (directory.StartsWith("\\\\"))
                return PropResources.UncPathNotAllowed;

            if (directory.Equals(_mediaShare.UncPath, System.StringComparison.OrdinalIgnoreCase))
                return PropResources.PDataFolderNotAllowed;

            return string.Empty;
        }

        public string ValidateMonitoredDirectoryForUserInteraction(string directory)
        {
            var error1 = ValidateMonitoredDirectory(directory);
            if (!string.IsNullOrEmpty(error1))
                return error1;

            // Existence and write access are checked only here, not in ValidateMonitor, so
            // validating stored monitors does not depend on the folder being present.
            if (!Directory.Exists(directory))
                return PropResources.FolderDoesNotExist;

            if (!DirectoryAccessabilityChecker.HasWritePermissionOnDirectory(directory))
                return PropResources.NoAccessRights;

            return string.Empty;
        }
    }
}
