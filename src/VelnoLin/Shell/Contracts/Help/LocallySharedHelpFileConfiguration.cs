/*
 * Versionable configuration for a shared help-file location. Its constant TypeIdentifier string
 * names this configuration type.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Shell.Contracts.Help
{
    public class LocallySharedHelpFileConfiguration : IVersionableConfiguration
    {
        public string TypeIdentifier
        {
            get { return "LocallySharedHelpFileConfiguration"; }
        }

        public bool PreferLocallySharedHelpFile { get; set; }

        public string SharedBasePath { get; set; }
    }
}
