using System;

#nullable enable

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    ///     Configurable settings for the target package version.
    /// </summary>
    public class TargetVersionSettings : ISettings
    {
        /// <summary>
        ///     Contains the value of the <see cref="PackageId"/> property.
        /// </summary>
        private Guid _packageId;

        /// <summary>
        ///     Contains the value of the <see cref="Package"/> property.
        /// </summary>
        private string _package;

        /// <summary>
        ///     Contains the value of the <see cref="VersionId"/> property.
        /// </summary>
        private Guid _versionId;

        /// <summary>
        ///     Contains the value of the <see cref="Version"/> property.
        /// </summary>
        private string _version;

        /// <summary>
        ///     Contains the value of the <see cref="Tenant"/> property.
        /// </summary>
        private string _tenant;

        /// <summary>
        ///     Contains the value of the <see cref="DatabaseVersion"/> property.
        /// </summary>
        private string _databaseVersion;

        /// <summary>
        ///     Gets/Sets the ID of the target package.
        /// </summary>
        public Guid PackageId
        {
            // Guid.Empty is the default until the value is set, so an unset ID cannot be told
            // apart from an all-zero one.
            get => _packageId;
            set => _packageId = value;
        }

        /// <summary>
        ///     Gets/Sets the name of the target package.
        /// </summary>
        public string Package
        {
            // Holds the package display name, as opposed to the Guid in PackageId.
            get => _package;
            set => _package = value;
        }

        /// <summary>
        ///     Gets/Sets the ID of the target version.
        /// </summary>
        public Guid VersionId
        {
            // Like PackageId, defaults to Guid.Empty when not set.
            get => _versionId;
            set => _versionId = value;
        }

        /// <summary>
        ///     Gets/Sets the name of the target version.
        /// </summary>
        public string Version
        {
            get => _version;
            set => _version = value;
        }

        /// <summary>
        ///     Gets/Sets the name of the tenant.
        /// </summary>
        public string Tenant
        {
            // The string reference properties default to null even under nullable annotations,
            // since no constructor sets them.
            get => _tenant;
            set => _tenant = value;
        }

        /// <summary>
        ///     Gets/Sets the target DB version.
        /// </summary>
        public string DatabaseVersion
        {
            get => _databaseVersion;
            set => _databaseVersion = value;
        }
    }
}
