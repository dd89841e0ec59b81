#nullable enable

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
	/// <summary>
	///     Configurable settings for database login to SQL Server instances.
	/// </summary>
	public class DatabaseLoginSettings : IKeyedSettings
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
		///     Contains the value of the <see cref="Password"/> property.
		/// </summary>
		private string _password;

		/// <summary>
		///     Gets/Sets the key of the database login.
		/// </summary>
		public string Key
		{
			// Used as the lookup key through IKeyedSettings; uniqueness is not enforced here.
			get => _key;
			set => _key = value;
		}

		/// <summary>
		///     Gets/Sets the user name for login.
		/// </summary>
		public string Name
		{
			// The SQL Server login name that goes with Password.
			get => _name;
			set => _name = value;
		}

		/// <summary>
		///     Gets/Sets the password for login.
		/// </summary>
		public string Password
		{
			// Held as a plain string in memory with no protection applied here.
			get => _password;
			set => _password = value;
		}
	}
}
