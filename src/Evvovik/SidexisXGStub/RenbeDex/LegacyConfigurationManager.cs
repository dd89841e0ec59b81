/*
 * Re-reads the LegacyConfiguration section from the configuration file on every call, so settings
 * edited while the program runs are picked up.
 */
using VelnoLin.Tools.Extensions;
using System.Configuration;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public static class LegacyConfigurationManager
    {
        private const string SECTION_NAME = "LegacyConfiguration";

        internal static LegacyConfigurationSection GetRefreshedSection()
        {
            ConfigurationManager.RefreshSection(SECTION_NAME);

            return ConfigurationManager.GetSection(SECTION_NAME).Cast<LegacyConfigurationSection>();
        }
    }
}
