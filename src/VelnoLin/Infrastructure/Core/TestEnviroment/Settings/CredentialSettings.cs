/*
 * Holds a login and password pair, both checked with NotNullOrWhiteSpace before being stored; only
 * the constructor assigns them, since both property setters are private.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
	internal class CredentialSettings
	{
		string login;
		string password;

		internal CredentialSettings(string login, string password)
		{
			Assertion.NotNullOrWhiteSpace(login, () => login);
			Assertion.NotNullOrWhiteSpace(password, () => password);

			Login = login;
			Password = password;
		}

		public string Login
		{
			get
			{
				return login;
			}
			private set
			{
				login = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			private set
			{
				password = value;
			}
		}
	}
}
