/*
 * Turns the server installation settings into a text substitution rule set by chaining one
 * AddSubstitutionRule call per setting, each keyed by the member name of
 * ServerConfigSubstitutionIdentifiers through the enum overload in
 * TextSubstitutionRuleSetExtensions. Ports and other numeric settings are formatted with the
 * invariant culture, so the text written into configuration files does not depend on the regional
 * settings of the installing machine, while the version uses its plain ToString. The machine name
 * is read from Environment when the set is built, not taken from the settings object. MediaShare
 * and SecureMediaShare must both be set, because their UncPath and FastPath are read directly.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;
using System;
using System.Globalization;

namespace VelnoLin.Business.Provisioning.Extensions
{
    /// <summary>
    /// Each call starts from a new rule set and only reads the settings, so two calls share no
    /// rules and a set can be rebuilt after the settings change.
    /// </summary>
    internal static class AdjustServerConfigurationFilesExtensions
    {
        /// <summary>
        /// Extension that turns the installation settings into a rule set used to fill
        /// configuration files.
        /// </summary>
        public static TextSubstitutionRuleSet ToServerTextSubstitutionRuleSet(this IAdjustServerConfigurationFiles serverConfig)
        {
            // Builds one rule per server setting; the rule name is the enum member name of
            // ServerConfigSubstitutionIdentifiers, so renaming a member changes which placeholder
            // it fills.
            return new TextSubstitutionRuleSet()
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.CurrentS4Version, serverConfig.CurrentS4Version.ToString())
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.DatabasePort, serverConfig.DatabasePort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.MachineName, Environment.MachineName)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.PDataUncPath, serverConfig.MediaShare.UncPath.ToString())
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.SecurePDataUncPath, serverConfig.SecureMediaShare.UncPath.ToString())
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.PDataFastPath, serverConfig.MediaShare.FastPath)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.SecurePDataFastPath, serverConfig.SecureMediaShare.FastPath)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.ServiceNonSslPort, serverConfig.NonSslPort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.ServiceSslPort, serverConfig.SslPort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.AppServiceSslPort, serverConfig.AppServiceSslPort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.SecuredDataServicesPort, serverConfig.SecuredDataServicesPort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.HighSecuredAppServicesPort, serverConfig.HighSecuredAppServicesPort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.RabbitMqServerName, serverConfig.RabbitMqServerName)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.RabbitMqServicePort, serverConfig.RabbitMqServicePort.ToString(CultureInfo.InvariantCulture))
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.S4InstallLocation, serverConfig.InstallLocation)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.S4ServerName, serverConfig.SidexisServerName)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.SqlServerName, serverConfig.SqlServerName)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.SqlConnectionString, serverConfig.SqlConnectionString)
                .AddSubstitutionRule(ServerConfigSubstitutionIdentifiers.SqlAdminConnectionString, serverConfig.SqlAdminConnectionString);
        }
    }
}
