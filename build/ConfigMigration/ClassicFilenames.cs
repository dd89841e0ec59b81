/*
 * Gathers the names of the classic configuration files as string constants, each a bare file name
 * with no directory, to be combined with a folder path where used.
 */
namespace ConfigMigration
{
    public static class ClassicFilenames
    {
        public const string SidexisIni         = "sidexis.ini";
        public const string SifiledbIni        = "sifiledb.ini";
        public const string PluginsXml         = "plugins.xml";
        public const string PluginsIni         = "plugins.ini";
        public const string NgPiManIni         = "ngpiman.ini";
        public const string LangDb             = "!langdb";
        public const string NgMgmXml           = "ngmgm.xml";
        public const string SetupIni           = "setup.ini";
        public const string SitesXml           = "sites.xml";
    }
}
