/*
 * Describes a log file by key, name and path as plain settable strings; nothing checks them, and
 * each stays null until a caller sets it.
 */
namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    public class LogFileSettings : IKeyedSettings
    {
        private string _key;
        private string _name;
        private string _path;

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

        public string Path
        {
            get => _path;
            set => _path = value;
        }
    }
}
