using System.Configuration;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration {
	/// <summary>
	/// Defines a file server element.
	/// </summary>
	internal class FileServerElement : ConfigurationElement {
		/// <summary>
		/// Indicates whether this instance of <see cref="FileServerElement" /> encapsulates the default file server.
		/// </summary>
		/// <value>A <see cref="bool" /> object.</value>
		[ConfigurationProperty("isDefault", IsRequired = false)]
		public bool IsDefault {
			// The cast to bool assumes the property has a value; an omitted optional attribute
			// yields the type default false for a bool property.
			get { return (bool) this["isDefault"]; }
		}

		/// <summary>
		/// Gets the logical name of this instance of <see cref="FileServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 0 or many characters.</value>
		[ConfigurationProperty("name", IsRequired = false)]
		public string Name {
			// An omitted optional name comes back as the empty string, so a caller must not treat
			// an empty name as an error.
			get { return (string) this["name"]; }
		}

		/// <summary>
		/// Gets the physical location of this instance of <see cref="FileServerElement" />.
		/// </summary>
		/// <value>A <see cref="Location" /> enumeration member.</value>
		[ConfigurationProperty("location", IsRequired = true)]
		public Location Location {
			// The configuration system converts the attribute text to the enum, and an unknown
			// member fails when the section loads, not here.
			get { return (Location) this["location"]; }
		}

		/// <summary>
		/// Gets the name of the root folder of this instance of <see cref="FileServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("rootFolder", IsRequired = true)]
		public string RootFolder {
			// Required, so a missing attribute throws when the element is read rather than
			// returning null.
			get { return (string) this["rootFolder"]; }
		}

		/// <summary>
		/// Gets the name of the share of this instance of <see cref="FileServerElement" />.
		/// </summary>
		/// <value>A <see cref="string" /> object containing 1 or many characters.</value>
		[ConfigurationProperty("share", IsRequired = true)]
		public string Share {
			// Read as given, with no path joining or separator handling.
			get { return (string) this["share"]; }
		}
	}
}
