/*
 * Carries a login name and password that Configure copies from a settings object. Each call
 * overwrites both values together, and Assert checks neither value, so the pair is used exactly as
 * supplied.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core.Assertions;


namespace VelnoLin.Business.Provisioning.Model
{
    public class DatabaseLogin :
        IConfigurable<DatabaseLoginSettings>
    {
        private string name;
        private string password;

        public string Name
        {
            get => name;
            set
            {
                name = value;
            }
        }
        public string Password
        {
            get => password;
            set
            {
                password = value;
            }
        }
        public void Configure(DatabaseLoginSettings settings)
        {
            Assertion.NotNull(settings, () => settings);

            Name     = settings.Name;
            Password = settings.Password; // Note: Password can be empty
        }
        /// <summary>
        /// The body is empty, so no rule is enforced here on the name or password.
        /// </summary>
        public void Assert()
        {
        }
    }
}
