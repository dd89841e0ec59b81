/*
 * Holds a database name that Configure copies from a settings object. Each call overwrites the
 * name, and Assert checks nothing, so the name stays exactly as supplied.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core.Assertions;


namespace VelnoLin.Business.Provisioning.Model
{
    public class Database :
        IConfigurable<DatabaseSettings>
    {
        private string name;

        public string Name
        {
            get => name;
            set
            {
                name = value;
            }
        }
        public void Configure(DatabaseSettings settings)
        {
            // The settings are checked before Name is read from them.
            Assertion.NotNull(settings, () => settings);
            Name = settings.Name;
        }
        public void Assert()
        {
        }
    }
}
