#nullable enable

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
	/// <summary>
	///     Configurable settings for any configuration file.
	/// </summary>
	public class ConfigurationFileSettings : IKeyedSettings
	{
		/// <summary>
		///     Contains the value of the <see cref="Key"/> property.
		/// </summary>
		private string _key;

		/// <summary>
		///     Contains the value of the <see cref="Name"/> property.
		/// </summary>
		private string _name;

		/// <summary>
		///     Contains the value of the <see cref="Path"/> property.
		/// </summary>
		private string _path;

		/// <summary>
		///     Gets/Sets the key of the configuration file.
		/// </summary>
		public string Key
		{
			// The key is what IKeyedSettings exposes to look up this entry; nothing here enforces
			// that it is unique or non-null.
			get => _key;
			set => _key = value;
		}

		/// <summary>
		///     Gets/Sets the name of the configuration file.
		/// </summary>
		public string Name
		{
			// Name and Path are stored independently and are not combined or checked for existence
			// here.
			get => _name;
			set => _name = value;
		}

		/// <summary>
		///     Gets/Sets the path to the configuration file.
		/// </summary>
		public string Path
		{
			// Stored verbatim; the path is not normalised or validated.
			get => _path;
			set => _path = value;
		}
	}
}
