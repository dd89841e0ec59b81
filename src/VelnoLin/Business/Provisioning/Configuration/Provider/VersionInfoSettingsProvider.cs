/*
 * Builds version info settings by pairing the target version from TargetVersionSettingsProvider
 * with one TargetVersionSettings entry per configured product version map. The same two sources
 * also feed a multi-line log message. Package and version ids in each map go through the target
 * provider's ConvertToGuid, labelled "package" or "version", before they are stored.
 */
using System.Collections.Generic;
using System.Text;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    public class VersionInfoSettingsProvider : ISettingsProvider<VersionInfoSettings>
    {
        private readonly TargetVersionSettingsProvider _targetVersionSettingsProvider;
        /// <summary>
        /// These are the configured product version maps that feed both the supported-version list
        /// and the log message, which keep their order.
        /// </summary>
        private readonly List<ProductVersionMapElement> _configuredVersionMaps;

        /// <summary>
        /// Returns the version info settings.
        /// </summary>
        public VersionInfoSettings GetSettings()
        {
            // Each call builds a new settings object and a new supported-version list from the
            // current sources.
            return new VersionInfoSettings
            {
                TargetVersionDescriptorSettings = _targetVersionSettingsProvider.GetSettings(),
                SupportedVersionDescriptorSettings = GetSupportedVersionDescriptorSettings()
            };
        }

        /// <summary>
        /// Returns the version info settings as a string for logging.
        /// </summary>
        /// <returns>A string representation of the version info settings.</returns>
        public string ToLogMessage()
        {
            var sb = new StringBuilder();
            // The target version's own log text comes first, and the map lines follow it.
            sb.AppendLine(_targetVersionSettingsProvider.ToLogMessage());
            
            // Log product version maps
            if (_configuredVersionMaps != null)
            {
                sb.AppendLine("Product version maps:");
                foreach (var map in _configuredVersionMaps)
                {
                    sb.AppendLine($"Package ID: '{map.PackageId}'. Package: '{map.Package}'. Version ID: '{map.VersionId}'. Version: '{map.Version}'. Tenant ID: '{map.TenantId}'. Tenant: '{map.Tenant}'. Database version: '{map.DbVersion}'.");
                }
            }
            else
            {
                sb.AppendLine("Product version maps: No maps found.");
            }

            // TrimEnd drops the newline that AppendLine leaves after the last line, so the result
            // does not end with a blank line.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// This turns each map into one TargetVersionSettings entry in the same order, so three
        /// maps give three entries. Package, version, tenant and database version are copied as
        /// they are.
        /// </summary>
        private List<TargetVersionSettings> GetSupportedVersionDescriptorSettings()
        {
            var arraySettings = new List<TargetVersionSettings>();

            foreach (ProductVersionMapElement productVersionMapElement in _configuredVersionMaps)
            {
                arraySettings.Add(new TargetVersionSettings
                {
                    PackageId = TargetVersionSettingsProvider.ConvertToGuid(productVersionMapElement.PackageId, "package"),
                    Package = productVersionMapElement.Package,
                    VersionId = TargetVersionSettingsProvider.ConvertToGuid(productVersionMapElement.VersionId, "version"),
                    Version = productVersionMapElement.Version,
                    Tenant = productVersionMapElement.Tenant,
                    DatabaseVersion = productVersionMapElement.DbVersion
                });
            }

            // If there are no maps, the list comes back empty.
            return arraySettings;
        }
    }
}
