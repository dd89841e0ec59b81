/*
 * Connects a configuration editor to the stored directory monitor settings. Monitors are loaded
 * and saved as one whole list through the configuration provider. Every save re-registers the
 * monitor devices through the registrar so they match what was stored. Supported extension
 * patterns are gathered from all importers the locator knows. New monitors get a fresh Guid and a
 * numbered default name based on the existing ones.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.DirectoryMonitoring.Monitoring;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using FileWatchResources = Evvovik.FileWatch.Resources.Properties.Resources;

#endregion

namespace Evvovik.DirectoryMonitoring.Configuration
{
    internal class DirectoryMonitoringConfigurationModel
    {
        private readonly DirectoryMonitoringConfigurationProvider _directoryMonitoringConfigurationProvider;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly DirectoryMonitorDeviceRegistrar _directoryMonitorDeviceRegistrar;

        public DirectoryMonitoringConfigurationModel(DirectoryMonitoringConfigurationProvider directoryMonitoringConfigurationProvider, DirectoryMonitorDeviceRegistrar directoryMonitorDeviceRegistrar, IImporterExporterLocator importerExporterLocator)
        {
            _directoryMonitorDeviceRegistrar = directoryMonitorDeviceRegistrar;
            _importerExporterLocator = importerExporterLocator;
            _directoryMonitoringConfigurationProvider = directoryMonitoringConfigurationProvider;
        }

        public IEnumerable<DirectoryMonitorConfiguration> GetMonitors()
        {
            var configuration = _directoryMonitoringConfigurationProvider.LoadConfiguration();
            // A configuration without a monitor list yields an empty list, so callers never
            // receive null.
            return configuration.Monitors ?? new List<DirectoryMonitorConfiguration>();
        }

        public void SaveMonitors(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            var configuration = new DirectoryMonitoringConfiguration { Monitors = monitors.ToList() };
            _directoryMonitoringConfigurationProvider.SaveConfiguration(configuration);

            // Unregistering all devices before registering from the just-saved configuration keeps
            // removed monitors from staying registered.
            _directoryMonitorDeviceRegistrar.UnregisterDirectoryMonitorDevices();
            _directoryMonitorDeviceRegistrar.RegisterDirectoryMonitorDevices(configuration);
        }

        public IEnumerable<string> GetSupportedFileExtensions()
        {
            // Extensions are merged across importers and deduplicated, then turned into wildcard
            // patterns, e.g. ".dcm" becomes "*.dcm", while "DICOMDIR" stays bare; the result is
            // sorted.
            return _importerExporterLocator.Importers.SelectMany(i => i.GetSupportedFileExtensions()).Distinct().Select(s => (s == "DICOMDIR" ? s : "*" + s)).OrderBy(s => s);
        }

        /// <summary>
        /// The new configuration is only returned, not added to the passed list or saved; the list
        /// is read only to pick its name.
        /// </summary>
        public DirectoryMonitorConfiguration CreateMonitorConfiguration(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            return new DirectoryMonitorConfiguration
            {
                Guid = Guid.NewGuid(),
                Name = GenerateNewMonitorName(monitors),
                Directory = string.Empty,
                Icon = GetDefaultMonitorIconResourceString(),
                IncludeSubfolders = false,
                InteractiveAssociation = true,
                DeleteSourceFiles = false,
                FileExtensions = new List<string>()
            };
        }

        public string GetDefaultMonitorIconResourceString()
        {
            return "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconListOpen.png";
        }

        public bool BackgroundImportAllowed(IEnumerable<string> fileExtensions)
        {
            // True only when the list is non-empty and every entry, ignoring case, is one of the
            // four patterns checked below; e.g. {"*.dcm", "*.TIF"} gives true, {"*.dcm", "*.jpg"}
            // false, and an empty list false.
            foreach (var fileExtension in fileExtensions)
            {
                if (!fileExtension.Equals("*.dcm", StringComparison.OrdinalIgnoreCase) && !fileExtension.Equals("DICOMDIR", StringComparison.OrdinalIgnoreCase) && !fileExtension.Equals("*.tif", StringComparison.OrdinalIgnoreCase) && !fileExtension.Equals("*.tiff", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return fileExtensions.Any();
        }

        public void RegisterDirectoryMonitoringDevices()
        {
            var configuration = _directoryMonitoringConfigurationProvider.LoadConfiguration();
            _directoryMonitorDeviceRegistrar.RegisterDirectoryMonitorDevices(configuration);
        }

        internal string GenerateNewMonitorName(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            // The localized word is used when available, otherwise "Undefined".
            string undefined = string.IsNullOrEmpty(FileWatchResources.Undefined) ? "Undefined" : FileWatchResources.Undefined;
            // Numbers come from the second space-separated token of names starting with that word;
            // tokens that do not parse as int are skipped.
            IEnumerable<int> monitorNumbers = monitors.Where(s => s.Name.StartsWith(undefined) && s.Name.Split(new char[] { ' ' }).Count() > 1 && IsMonitorNumber(s.Name.Split(new char[] { ' ' })[1])).Select(s => int.Parse(s.Name.Split(new char[] { ' ' })[1]));
            // E.g. "Undefined 1" and "Undefined 3" give "Undefined 4"; with no numbered names the
            // result is "Undefined 1".
            string index = monitorNumbers.Any() ? (monitorNumbers.Max() + 1).ToString() : "1";
            return undefined + " " + index;
        }

        private static bool IsMonitorNumber(string text)
        {
            int number;
            return int.TryParse(text, out number);
        }
    }
}
