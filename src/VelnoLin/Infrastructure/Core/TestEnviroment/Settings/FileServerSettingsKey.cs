/*
 * Builds the identity of a file server entry from a configuration element, either the default
 * entry or a named one, and compares identities by the name joined with the location. Create
 * throws ConfigurationErrorsException when isDefault and name disagree, then hands off to
 * CreateDefault or CreateNamed. The private constructor routes every instance through these
 * factories, which fill in FileServerKey.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Configuration;
using VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
	internal class FileServerSettingsKey
	{
		FileServerKey fileServerKey;

		FileServerSettingsKey()
		{
		}

		/// <summary>
		/// The match ignores case, so "Default" or "default" also counts as the reserved name.
		/// </summary>
		static bool IsDefaultName(object name)
		{
			return string.Equals("DEFAULT", (string)name, StringComparison.InvariantCultureIgnoreCase);
		}

		public static FileServerSettingsKey Create(FileServerElement element)
		{
			Assertion.NotNull(element, () => element);
			if (element.IsDefault)
			{
				if (!string.IsNullOrWhiteSpace(element.Name))
				{
					throw new System.Configuration.ConfigurationErrorsException("Configuration value 'isDefault' is true. So configuration value 'name' must not be set.");
				}
				return CreateDefault(element.Location);
			}
			if (string.IsNullOrWhiteSpace(element.Name))
			{
				throw new System.Configuration.ConfigurationErrorsException("Configuration value 'isDefault' is false. So configuration value 'name' must be set.");
			}
			return CreateNamed(element.Name, element.Location);
		}

		public static FileServerSettingsKey CreateDefault(Location location)
		{
			var result = new FileServerSettingsKey();

			result.FileServerKey = new FileServerKey(true, "DEFAULT", location);

			return result;
		}

		public static FileServerSettingsKey CreateNamed(string name, Location location)
		{
			Assertion.NotNullOrWhiteSpace(name, () => name);
			Assertion.IsTrue(!IsDefaultName(name), "Invalid name. '{0}' is reserved.", "DEFAULT");

			var result = new FileServerSettingsKey();

			// Upper-casing makes "east" and "EAST" give the same configuration key, so the two
			// keys are equal and hash the same.
			result.FileServerKey = new FileServerKey(false, name.ToUpper(), location);

			return result;
		}

		public FileServerKey FileServerKey
		{
			get
			{
				return fileServerKey;
			}
			private set
			{
				fileServerKey = value;
			}
		}

		/// <summary>
		/// Joins the name and the location's string form with no separator; Equals and GetHashCode
		/// both rely on this string, so changing it changes which keys count as equal.
		/// </summary>
		public string GetConfigurationKey()
		{
			return FileServerKey.Name + FileServerKey.Location;
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			if (other.GetType() != this.GetType())
			{
				return false;
			}

			return Equals((FileServerSettingsKey)other);
		}

		public override int GetHashCode()
		{
			return GetConfigurationKey().GetHashCode();
		}

		/// <summary>
		/// Compares the two configuration keys case-sensitively, which stays consistent with the
		/// hash taken from the same string.
		/// </summary>
		bool Equals(FileServerSettingsKey other)
		{
			return string.Equals(GetConfigurationKey(), other.GetConfigurationKey(), StringComparison.InvariantCulture);
		}

		internal string ToLogMessageInternal()
		{
			return string.Format("Name: '{0}'. Location: '{1}'.", FileServerKey.Name, FileServerKey.Location);
		}
	}
}
