using System.Security;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.Credentials
{
    /// <summary>
    /// Contains extension methods for user credentials.
    /// </summary>
    public static class UserCredentialsExtensions
    {
        /// <summary>
        /// Splits domain from username, if it is given in the likes of DOMAIN\username. 
        /// </summary>
        public static bool TrySplitDomainFromUsername(string userNameMayContainDomain, out string domain, out string userName)
        {
            // Throws on a null input rather than returning false.
            string[] splitDomainAndUsername = userNameMayContainDomain.Split('\\');

            // Exactly one backslash yields two parts; none or several leave the input whole as the
            // user name, so "A\B\c" returns false.
            if (splitDomainAndUsername.Length == 2)
            {
                domain = splitDomainAndUsername[0];
                userName = splitDomainAndUsername[1];
                return true;
            }

            domain = null;
            userName = userNameMayContainDomain;

            return false;
        }

        /// <summary>
        /// Gets a secure securePasswordString for the password of the given credentials.
        /// </summary>
        public static SecureString GetSecurePasswordString(this UserCredentials userCredentials)
        {
            Assertion.NotNull(userCredentials, "userCredentials");
            return ConvertToSecureString(userCredentials.Password);
        }

        private static SecureString ConvertToSecureString(object password)
        {
            Assertion.NotNull(password, "password");
            var securePassword = new SecureString();
            // The cast throws if Password holds anything other than a string.
            string unsecure = (string)password;

            // Copied one character at a time because SecureString accepts no whole string.
            for (int i = 0; i < unsecure.Length; i++)
            {
                securePassword.AppendChar(unsecure[i]);
            }

            // Read-only afterwards, so callers cannot append to or alter the password.
            securePassword.MakeReadOnly();

            return securePassword;
        }
    }
}
