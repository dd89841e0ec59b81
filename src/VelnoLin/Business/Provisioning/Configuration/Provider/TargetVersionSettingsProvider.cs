/*
 * Copies the six target version values from the TargetVersionSection configuration section into
 * fields when constructed, and validates them into a TargetVersionSettings object on each
 * GetSettings call. The constructor fails only when the whole section is absent. Missing single
 * values are reported later, by GetSettings, so ToLogMessage can still print whatever was
 * configured. Package and version IDs are parsed into Guids through GuidConverter, and its error
 * text is wrapped into the thrown exception.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core;
using System;
using System.Configuration;
using System.Text;

namespace VelnoLin.Business.Provisioning.Configuration.Provider
{
    public class TargetVersionSettingsProvider : ISettingsProvider<TargetVersionSettings>
    {
        public TargetVersionSettingsProvider()
        {
            if (TargetVersionSection.Settings == null)
            {
                throw new ConfigurationErrorsException("Unable to find target version section in configuration file.");
            }

            _targetPackageId = TargetVersionSection.Settings.PackageId;
            _targetPackage   = TargetVersionSection.Settings.Package;
            _targetVersionId = TargetVersionSection.Settings.VersionId;
            _targetVersion   = TargetVersionSection.Settings.Version;
            _targetTenant    = TargetVersionSection.Settings.Tenant;
            _targetDbVersion = TargetVersionSection.Settings.DbVersion;
        }

        public TargetVersionSettings GetSettings()
        {
            return GetTargetVersionDescriptorSettings();
        }

        /// <summary>
        /// Does no validation, so it works with blank or missing values and can log the
        /// configuration before GetSettings throws.
        /// </summary>
        public string ToLogMessage()
        {
            var sb = new StringBuilder();

            sb.Append("Target version: ");
            sb.AppendLine($"Package ID: '{_targetPackageId}'. Package: '{_targetPackage}'. Version ID: '{_targetVersionId}'. Version: '{_targetVersion}'. Tenant: '{_targetTenant}'. Database version: '{_targetDbVersion}'.");

            // AppendLine adds a trailing newline; TrimEnd with an empty char array trims trailing
            // whitespace, so the message ends at the final period.
            return sb.ToString().TrimEnd(Array.Empty<char>());
        }

        /// <summary>
        /// Checks run in a fixed order: package, version, tenant, DB version. The two IDs are only
        /// checked inside ConvertToGuid during object creation, so a blank package ID is reported
        /// only after all four checks pass. PackageId is converted before VersionId.
        /// </summary>
        private TargetVersionSettings GetTargetVersionDescriptorSettings()
        {
            if (string.IsNullOrWhiteSpace(_targetPackage))
            {
                throw new ConfigurationErrorsException("Unable to get target package from configuration.");
            }

            if (string.IsNullOrWhiteSpace(_targetVersion))
            {
                throw new ConfigurationErrorsException("Unable to get target version from configuration.");
            }

            if (string.IsNullOrWhiteSpace(_targetTenant))
            {
                throw new ConfigurationErrorsException("Unable to get target tenant from configuration.");
            }

            if (string.IsNullOrWhiteSpace(_targetDbVersion))
            {
                throw new ConfigurationErrorsException("Unable to get target DB version from configuration.");
            }

            return new TargetVersionSettings
            {
                PackageId       = ConvertToGuid(_targetPackageId, "package"),
                Package         = _targetPackage,
                VersionId       = ConvertToGuid(_targetVersionId, "version"),
                Version         = _targetVersion,
                Tenant          = _targetTenant,
                DatabaseVersion = _targetDbVersion
            };
        }

        private readonly string _targetPackageId;
        private readonly string _targetPackage;
        private readonly string _targetVersionId;
        private readonly string _targetVersion;
        private readonly string _targetTenant;
        private readonly string _targetDbVersion;

        /// <summary>
        /// GuidConverter signals failure through its error text rather than its return value, so
        /// the returned guid is used only when that text is blank. A whitespace-only id such as " "
        /// with nameOfId "version" throws "Cannot convert empty version ID to guid.".
        /// </summary>
        internal static Guid ConvertToGuid(string id, string nameOfId)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ConfigurationErrorsException($"Cannot convert empty {nameOfId} ID to guid.");
            }

            string error = null;
            var guid = GuidConverter.ConvertFrom(id, out error);

            if (!string.IsNullOrWhiteSpace(error))
            {
                throw new ConfigurationErrorsException($"The {nameOfId} ID '{id}' cannot be converted into a guid. " + error);
            }

            return guid;
        }
    }
}
