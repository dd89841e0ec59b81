using System.Configuration;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration {
	/// <summary>
	/// Defines a database element.
	/// </summary>
	internal class SqlServerElement : ConfigurationElement {
		/// <summary>
		/// Indicates whether this instance of <see cref="SqlServerElement" /> encapsulates the default database server.
		/// </summary>
		/// <value>A <see cref="bool" /> object.</value>
		[ConfigurationProperty("isDefault", IsRequired = false)]
		public bool IsDefault {
			// Not required, so an absent attribute reads as false; nothing here stops several
			// elements from claiming to be the default.
			get { return (bool) this["isDefault"]; }
		}

		/// <summary>
		/// Gets the logical name of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 0 or many characters.</value>
		[ConfigurationProperty("name", IsRequired = false)]
		public string Name {
			// Optional; the empty string stands in for an omitted name.
			get { return (string) this["name"]; }
		}

		/// <summary>
		/// Gets the <see cref="DatabaseSystem" /> enumeration member of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="DatabaseSystem" /> enumeration member.</value>
		[ConfigurationProperty("databaseSystem", IsRequired = true)]
		public DatabaseSystem DatabaseSystem {
			// Conversion of the attribute text to the enum happens in the configuration system, so
			// an invalid value surfaces when the section loads.
			get { return (DatabaseSystem) this["databaseSystem"]; }
		}

		/// <summary>
		/// Gets the <see cref="DatabaseSystemVersion" /> enumeration member.
		/// </summary>
		/// <value>A <see cref="DatabaseSystemVersion" /> enumeration member.</value>
		[ConfigurationProperty("databaseSystemVersion", IsRequired = true)]
		public DatabaseSystemVersion DatabaseSystemVersion {
			// Kept apart from DatabaseSystem, so nothing here checks that the version fits the
			// chosen system.
			get { return (DatabaseSystemVersion) this["databaseSystemVersion"]; }
		}

		/// <summary>
		/// Gets the <see cref="Location" /> enumeration member of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="Location" /> enumeration member.</value>
		[ConfigurationProperty("location", IsRequired = true)]
		public Location Location {
			// Location is required for database servers just as for file servers.
			get { return (Location) this["location"]; }
		}

		/// <summary>
		/// Gets the name of the server of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("server", IsRequired = true)]
		public string Server {
			// Server, instance and port are kept as separate strings and are never combined here.
			get { return (string) this["server"]; }
		}

		/// <summary>
		/// Gets the name of the instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("instance", IsRequired = true)]
		public string Instance {
			// Required even when a server uses no named instance, so such a configuration must
			// still supply some value.
			get { return (string) this["instance"]; }
		}

		/// <summary>
		/// Gets the TCP/IPv4 port number part of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("port", IsRequired = true)]
		public string Port {
			// Held as a string, so a non-numeric port passes loading and fails only where the
			// value is used.
			get { return (string) this["port"]; }
		}

		/// <summary>
		/// Indicates whether this instance of <see cref="SqlServerElement" /> applies integrated security.
		/// </summary>
		/// <value>A <see cref="bool" /> object containing <c>true</c> if integrated security
		/// is applicable; otherwise <c>false</c>.</value>
		[ConfigurationProperty("integratedSecurityApplicable", IsRequired = true)]
		public bool IntegratedSecurityApplicable {
			// Required, so the configuration must always state it, and the login fields stay
			// required whatever this holds.
			get { return (bool) this["integratedSecurityApplicable"]; }
		}

		/// <summary>
		/// Gets the login name of the seed user of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("seedLogin", IsRequired = true)]
		public string SeedLogin {
			// The seed credentials stay required whatever IntegratedSecurityApplicable holds.
			get { return (string) this["seedLogin"]; }
		}

		/// <summary>
		/// Gets the password of the seed user of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("seedPassword", IsRequired = true)]
		public string SeedPassword {
			// Passwords are read from the configuration file as given.
			get { return (string) this["seedPassword"]; }
		}

		/// <summary>
		/// Gets the physical file name of the default database file of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("defaultDatabaseName", IsRequired = true)]
		public string DefaultDatabaseName {
			// Required, with no check that the database exists.
			get { return (string) this["defaultDatabaseName"]; }
		}

		/// <summary>
		/// Gets the login name of the default administrative user of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("defaultAdminLogin", IsRequired = true)]
		public string DefaultAdminLogin {
			// The admin, user and seed logins are independent values; nothing here requires them
			// to differ.
			get { return (string) this["defaultAdminLogin"]; }
		}

		/// <summary>
		/// Gets the password of the default administrative user of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("defaultAdminPassword", IsRequired = true)]
		public string DefaultAdminPassword {
			// Returned as stored, with no masking.
			get { return (string) this["defaultAdminPassword"]; }
		}

		/// <summary>
		/// Gets the login name of the default user of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("defaultUserLogin", IsRequired = true)]
		public string DefaultUserLogin {
			// Required like the admin login, so every server element must carry both pairs of
			// credentials.
			get { return (string) this["defaultUserLogin"]; }
		}

		/// <summary>
		/// Gets the password of the default user of this instance of <see cref="SqlServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("defaultUserPassword", IsRequired = true)]
		public string DefaultUserPassword {
			// Returned as stored in the file.
			get { return (string) this["defaultUserPassword"]; }
		}
	}
}
