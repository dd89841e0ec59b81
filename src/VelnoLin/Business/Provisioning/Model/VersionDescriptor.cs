using System;
using VelnoLin.Business.Provisioning.Configuration.Settings;
using Newtonsoft.Json;
using System.Xml.Serialization;


namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Describes a certain version against its version strings and target database version.
    /// </summary>
    [Serializable()]
    public class VersionDescriptor
    {
        /// <summary>
        /// Fields stay as plain private fields behind properties, so a serializer working on fields
        /// or on public properties sees the same values.
        /// </summary>
        private Guid _packageId;

        private String _package;

        private Guid _versionId;

        private String _version;

        private String _tenant;

        /// <summary>
        /// Kept as a string rather than a parsed version, so values are compared and stored exactly
        /// as they appear in settings.
        /// </summary>
        private String _databaseVersion;

        /// <summary>
        /// Gets or sets the package identifier.
        /// </summary>
        /// <value>
        /// The package identifier.
        /// </value>
        public Guid PackageId
        {
            get { return _packageId; }
            set { _packageId = value; }
        }

        /// <summary>
        /// Gets or sets the name of the package, e.g. '4.5' or 'MCC4Tenant1'.
        /// </summary>
        /// <value>
        /// The package name.
        /// </value>
        public String Package
        {
            // No format check is made here; values such as '4.5' and 'MCC4Tenant1' are both
            // accepted as names.
            get { return _package; }
            set { _package = value; }
        }

        /// <summary>
        /// Gets or sets the version id.
        /// </summary>
        /// <value>
        /// The version id.
        /// </value>
        public Guid VersionId
        {
            get { return _versionId; }
            set { _versionId = value; }
        }

        /// <summary>
        /// Gets or sets the version, e.g. '4.6' or '2.0.805.1'.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        public String Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Gets or sets the database marker name, e.g. 'Tenant1' or 'Common'
        /// </summary>
        /// <value>
        /// The database marker name.
        /// </value>
        public String Tenant
        {
            get { return _tenant; }
            set { _tenant = value; }
        }

        /// <summary>
        /// Gets or sets the database version.
        /// </summary>
        /// <value>
        /// The database version.
        /// </value>
        public String DatabaseVersion
        {
            get { return _databaseVersion; }
            set { _databaseVersion = value; }
        }
    }
}
