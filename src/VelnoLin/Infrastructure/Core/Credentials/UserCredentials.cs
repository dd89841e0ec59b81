namespace VelnoLin.Infrastructure.Core.Credentials
{
    /// <summary>
    /// The user name (plain or DOMAIN\user) and password of an account, e.g. one to impersonate.
    /// </summary>
    public class UserCredentials
    {
        public UserCredentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// The password is masked, so the text can go to logs.
        /// </summary>
        public override string ToString()
        {
            return $"User name: '{UserName}'. Password: '***'.";
        }
    }
}
