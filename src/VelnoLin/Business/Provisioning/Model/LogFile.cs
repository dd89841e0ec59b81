/*
 * Describes a log file by name and path, filled from settings by Configure and tested by Assert
 * for null, empty or whitespace.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Model
{
    public class LogFile : IConfigurable<LogFileSettings>
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public void Assert()
        {
            Assertion.NotNullOrWhiteSpace(Name, () => Name);
            Assertion.NotNullOrWhiteSpace(Path, () => Path);
        }

        public void Configure(LogFileSettings settings)
        {
            Assertion.NotNull(settings, () => settings);

            // Only settings itself is checked here, so blank values pass until Assert is called.
            Name = settings.Name;
            Path = settings.Path;
        }
    }
}
