/*
 * Pairs a database name with the key that identifies it, as listed under a database server's
 * settings; both stay null until set.
 */
namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    public class DatabaseSettings : IKeyedSettings
    {
        private string _key;
        private string _name;

        public string Key
        {
            get => _key;
            set => _key = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }
    }
}
