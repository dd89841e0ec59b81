/*
 * Describes a file by name and path taken from settings. Configure only copies the two values, so
 * Assert must run afterwards to require both to be non-blank.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Model
{
    public class ConfigurationFile : IConfigurable<ConfigurationFileSettings>
    {
        private string _name;
        private string _path;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// ConfigurableCollection.Assert calls this for each stored file after the collection is
        /// built.
        /// </summary>
        public void Assert()
        {
            Assertion.NotNullOrWhiteSpace(Name, () => Name);
            Assertion.NotNullOrWhiteSpace(Path, () => Path);            
        }

        public void Configure(ConfigurationFileSettings settings)
        {
            Assertion.NotNull(settings, () => settings);
            Name = settings.Name;
            Path = settings.Path;
        }
    }
}
