/*
 * Builds a text substitution rule set from a client's configuration, so that named placeholders in
 * client configuration files can be replaced with that client's values. Each rule pairs an
 * identifier with a value. The identifier is either a string literal or a constant from
 * ClientConfigSubstitutionIdentifiers. Every value except the installation date is read from the
 * configuration when the set is built. The date is supplied as a delegate instead.
 */
namespace VelnoLin.Business.Provisioning.Extensions;

using System;
using System.Globalization;

using Contracts;

using VersionedConfiguration.Substitutions;

[JetBrains.Annotations.PublicAPI]
public static class AdjustClientConfigurationFilesExtensions
{
    /// <summary>
    /// Each AddSubstitutionRule call returns a TextSubstitutionRuleSet that the next call extends,
    /// so the chain yields the full set. The config is not checked for null; a null clientConfig,
    /// MediaShare or SecureMediaShare throws NullReferenceException on first access. Ports are
    /// formatted with invariant culture so the digits written into files do not vary with the
    /// thread's culture. The date rule takes a lambda, so the date is not fixed when the set is
    /// built; it is read from the local clock, as year-month-day, whenever the delegate is invoked.
    /// </summary>
    public static TextSubstitutionRuleSet ToClientTextSubstitutionRuleSet
        (this IAdjustClientConfigurationFiles clientConfig) =>
        new TextSubstitutionRuleSet()
            .AddSubstitutionRule("CurrentS4Version",
                                 clientConfig.CurrentS4Version.ToString())
            .AddSubstitutionRule("MachineName",
                                 clientConfig.ClientMachineName)
            .AddSubstitutionRule(ClientConfigSubstitutionIdentifiers.PDataUncPath,
                                 clientConfig.MediaShare.UncPath.ToString())
            .AddSubstitutionRule(ClientConfigSubstitutionIdentifiers.SecurePDataUncPath,
                                 clientConfig.SecureMediaShare.UncPath.ToString())
            .AddSubstitutionRule(ClientConfigSubstitutionIdentifiers.PDataFastPath,
                                 clientConfig.MediaShare.FastPath)
            .AddSubstitutionRule(ClientConfigSubstitutionIdentifiers.SecurePDataFastPath,
                                 clientConfig.SecureMediaShare.FastPath)
            .AddSubstitutionRule("ServiceNonSslPort",
                                 clientConfig.NonSslPort.ToString(NumberFormatInfo.InvariantInfo))
            .AddSubstitutionRule("AppServiceSslPort",
                                 clientConfig.AppServiceSslPort.ToString(CultureInfo
                                                                            .InvariantCulture))
            .AddSubstitutionRule("ServiceSslPort",
                                 clientConfig.SslPort.ToString(NumberFormatInfo.InvariantInfo))
            .AddSubstitutionRule("SecuredDataServicesPort",
                                 clientConfig.SecuredDataServicesPort.ToString(CultureInfo
                                     .InvariantCulture))
            .AddSubstitutionRule("HighSecuredAppServicesPort",
                                 clientConfig.HighSecuredAppServicesPort.ToString(CultureInfo
                                     .InvariantCulture))
            .AddSubstitutionRule("S4InstallLocation",
                                 clientConfig.InstallLocation)
            .AddSubstitutionRule("S4ServerName",
                                 clientConfig.SidexisServerName)
            .AddSubstitutionRule("RabbitMqServerName",
                                 clientConfig.RabbitMqServerName)
            .AddSubstitutionRule("RabbitMqServicePort",
                                 clientConfig.RabbitMqServicePort.ToString(NumberFormatInfo
                                     .InvariantInfo))
            .AddSubstitutionRule("SxUserPassword",
                                 "PASSWORD_PLACEHOLDER")
            .AddSubstitutionRule("CurrentS4ClientInstallationDate",
                                 () => DateTime.Now.ToString("yyyy-MM-dd"));
}
