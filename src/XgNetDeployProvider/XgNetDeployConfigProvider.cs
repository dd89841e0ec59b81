/*
 * Loads the deployment tool's INI file from a directory and parses the Mode and Trigger entries of
 * its Config section into a config object. Each value is parsed by enum name or number, with a
 * fallback when parsing fails.
 */
using System;
using System.IO;
using VelnoLin.Tools.Documents;

namespace XgNetDeployProvider
{
    public static class XgNetDeployConfigProvider
    {
        private const string XG_NET_DEPLOY_INI_FILE = "XGNetDeploy.ini";
        private const string XGND_CONFIG_SECTION = "Config";
        private const string XGND_CONFIG_MODE = "Mode";
        private const string XGND_CONFIG_TRIGGER = "Trigger";

        public static XgNetDeployConfig ProvideXgNetDeployConfig(string iniFilePath)
        {
            // The argument is treated as a directory, and the fixed file name is appended to it.
            var xndIniFilePath = Path.Combine(iniFilePath, XG_NET_DEPLOY_INI_FILE);
            var iniDocument = new IniDocument();

            iniDocument.Load(xndIniFilePath);

            return ParseXgNetDeployConfig(iniDocument);
        }

        private static XgNetDeployConfig ParseXgNetDeployConfig(IniDocument iniDocument)
        {
            var xndConfigMode = iniDocument.FindSection(XGND_CONFIG_SECTION).GetValue(XGND_CONFIG_MODE);
            var xndConfigTrigger = iniDocument.FindSection(XGND_CONFIG_SECTION).GetValue(XGND_CONFIG_TRIGGER);
            XgNetDeployStartMode xgNetDeployStartMode;
            var isParsed = Enum.TryParse(xndConfigMode, out xgNetDeployStartMode);

            // A failed parse leaves 0, which is no defined mode, so the notify mode is used
            // instead. A number such as "2" still parses, here as NoAutomaticUpdates.
            if(!isParsed) { xgNetDeployStartMode = XgNetDeployStartMode.NotifyWhenUpdatesAreAvailable; }

            XgNetDeployStartTrigger xgNetDeployStartTrigger;
            // The parse result is ignored, so an unreadable trigger stays 0, which is
            // OnWindowsUserLogin.
            Enum.TryParse(xndConfigTrigger, out xgNetDeployStartTrigger);

            return new XgNetDeployConfig
            {
                StartMode    = xgNetDeployStartMode,
                StartTrigger = xgNetDeployStartTrigger,
            };
        }
    }
}
