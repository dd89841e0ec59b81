using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Configuration;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;
using System;
using System.Configuration;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
    /// <summary>
    /// <para>
    /// This class represents a key to configuration values stored
    /// inside the application configuration file section <see cref="SqlServerElement"/>.
    /// </para>
    /// <para>
    /// The main purpose is to use a key to create database handler in tests.
    /// Test code can state a database system version and location only and the class
    /// will retrieve the appropriate database system version configuration object.
    /// For example: test code can state SQL Server version 2008 R2 on localhost and a
    /// DatabaseSettingsKey can retrieve a configuration object for SQL Server 2008 R2
    /// running on localhost.
    /// </para>
    /// </summary>
    class DatabaseSettingsKey
    {
        private DatabaseKey _databaseKey;

        /// <summary>
        /// The constructor is private, so keys are built only through the factory methods, which
        /// always set DatabaseKey.
        /// </summary>
        private DatabaseSettingsKey() { }

        /// <summary>
        /// Create a configuration settings key appropriate to the <see cref="SqlServerElement"/>.
        /// </summary>
        /// <param name="element">The elemnet from which to derive a key.</param>
        /// <returns>A derived key.</returns>
        /// <exception cref="ConfigurationErrorsException"></exception>
        public static DatabaseSettingsKey Create(SqlServerElement element)
        {
            Assertion.NotNull(element, () => element);
            // A default entry must have no name and a named entry must have one. Any other
            // combination is a configuration error, raised before a key is built.
            if (element.IsDefault && !string.IsNullOrWhiteSpace(element.Name))
            {
                throw new ConfigurationErrorsException("Configuration value 'isDefault' is true. So configuration value 'name' must not be set.");
            }
            if (!element.IsDefault && string.IsNullOrWhiteSpace(element.Name))
            {
                throw new ConfigurationErrorsException("Configuration value 'isDefault' is false. So configuration value 'name' must be set.");
            }

            if (element.IsDefault)
            {
                return CreateDefault(element.DatabaseSystem, element.DatabaseSystemVersion, element.Location);
            }
            return CreateNamed(element.Name, element.DatabaseSystem, element.DatabaseSystemVersion, element.Location);
        }

        private static bool IsDefaultName(object name)
        {
            // The cast throws InvalidCastException for a non-string argument; a null argument
            // compares unequal to "DEFAULT" and returns false.
            return string.Equals("DEFAULT", (string)name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Create a default configuration key.
        /// </summary>
        /// <param name="databaseSystem">The database system to be configured.</param>
        /// <param name="databaseSystemVersion">The master data version of the database system.</param>
        /// <param name="location">The location of the database system.</param>
        /// <returns>The default database settings key.</returns>
        public static DatabaseSettingsKey CreateDefault(DatabaseSystem databaseSystem, DatabaseSystemVersion databaseSystemVersion, Location location)
        {
            var result = new DatabaseSettingsKey();
            // Every default key carries the same reserved name, so default keys differ only by
            // system, version and location.
            result.DatabaseKey = new DatabaseKey(true, "DEFAULT", databaseSystem, databaseSystemVersion, location);
            return result;
        }

        /// <summary>
        /// Create a named configuration key.
        /// </summary>
        /// <param name="name">The name of the configuration settings.</param>
        /// <param name="databaseSystem">The database system to be configured.</param>
        /// <param name="databaseSystemVersion">The master data version of the database system.</param>
        /// <param name="location">The location of the database system.</param>
        /// <returns>The named database settings key.</returns>
        public static DatabaseSettingsKey CreateNamed(string name, DatabaseSystem databaseSystem, DatabaseSystemVersion databaseSystemVersion, Location location)
        {
            Assertion.NotNullOrWhiteSpace(name, () => name);
            // "DEFAULT" in any casing is reserved for default keys; a named key with that name
            // would produce the same configuration key as the default entry.
            Assertion.IsTrue(IsDefaultName(name) == false, "Invalid name. '{0}' is reserved.", "DEFAULT");

            var result = new DatabaseSettingsKey();
            // Upper-casing the name makes lookups case-insensitive on the name only; the other
            // parts keep their ToString casing.
            result.DatabaseKey = new DatabaseKey(false, name.ToUpper(), databaseSystem, databaseSystemVersion, location);
            return result;
        }

        /// <summary>
        /// The database configuration key.
        /// </summary>
        public DatabaseKey DatabaseKey
        {
            get { return _databaseKey; }
            private set { _databaseKey = value; }
        }

        /// <summary>
        /// Returns a configuration key for configuration values from a section
        /// representing a database system version and location.
        /// </summary>
        /// <returns>The configuration key.</returns>
        public string GetConfigurationKey()
        {
            // The parts are joined with no separator, so two different keys can produce the same
            // text when one part ends where the next begins. Named keys are upper-cased when
            // created, so a name differing only in case yields the same key.
            return string.Concat(DatabaseKey.Name, DatabaseKey.DatabaseSystem.ToString(), DatabaseKey.DatabaseSystemVersion.ToString(), DatabaseKey.Location.ToString());
        }

        /// <summary>
        /// Determined if another object equals this object.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>true if the objects are equal; false otherwise.</returns>
        public override bool Equals(object other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The exact runtime type must match, so an instance of a derived type never equals a
            // base instance.
            if (other.GetType() != this.GetType()) return false;
            return Equals((DatabaseSettingsKey)other);
        }

        /// <summary>
        /// Developes a hash code from the confguration values.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return GetConfigurationKey().GetHashCode();
        }

        private bool Equals(DatabaseSettingsKey other)
        {
            // Equality and GetHashCode both go through GetConfigurationKey, so keys that are equal
            // always hash alike and can be used as dictionary keys.
            return string.Equals(this.GetConfigurationKey(), other.GetConfigurationKey(), StringComparison.InvariantCulture);
        }

        internal string ToLogMessageInternal()
        {
            // Fields are written as they are stored, so a named key shows its upper-cased name.
            return string.Format("Name: '{0}'. Database system: '{1}'. Database system version: '{2}'. Location: '{3}'.",
                DatabaseKey.Name, DatabaseKey.DatabaseSystem, DatabaseKey.DatabaseSystemVersion, DatabaseKey.Location
            );
        }
    }
}
