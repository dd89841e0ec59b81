/*
 * Holds a name and path for an external tool, copied from settings by Configure and checked by
 * Assert for null, empty or whitespace values.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Model
{
    public class ExternalTool : IConfigurable<ExternalToolSettings>
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public void Assert()
        {
            Assertion.NotNullOrWhiteSpace(Name, () => Name);
            Assertion.NotNullOrWhiteSpace(Path, () => Path);
        }

        public void Configure(ExternalToolSettings settings)
        {
            Assertion.NotNull(settings, () => settings);

            // Values are copied unchecked, so Assert must run afterward to catch a blank Name or
            // Path.
            Name = settings.Name;
            Path = settings.Path;
        }
    }
}
