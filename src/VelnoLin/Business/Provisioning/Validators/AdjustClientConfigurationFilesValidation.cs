/*
 * Checks an IAdjustClientConfigurationFiles request through Assertion calls, in order. The
 * request, version and wizard timestamp must be non-null. The client machine name, install
 * location and RabbitMQ server name must have text. Six ports, including the RabbitMQ service
 * port, must pass TcpPortValidation.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using System.Linq.Expressions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class AdjustClientConfigurationFilesValidation
    {
        public static void Assert(this IAdjustClientConfigurationFiles adjustClientConfigurationFiles)
        {
            Assertion.NotNull(adjustClientConfigurationFiles, () => adjustClientConfigurationFiles);
            // Unlike the neighbouring checks, this one names the member with a string literal
            // instead of a lambda.
            Assertion.NotNull(adjustClientConfigurationFiles.CurrentS4Version, "CurrentS4Version");
            Assertion.NotNullOrWhiteSpace(adjustClientConfigurationFiles.ClientMachineName, () => adjustClientConfigurationFiles.ClientMachineName);
            Assertion.NotNullOrWhiteSpace(adjustClientConfigurationFiles.InstallLocation, () => adjustClientConfigurationFiles.InstallLocation);
            // C# evaluates arguments left to right, so ValidateTcpPort fills sslError before it is
            // passed as the assertion text. The message reported for a bad port therefore comes
            // from the port validator.
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(adjustClientConfigurationFiles.SslPort, out var sslError), sslError);
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(adjustClientConfigurationFiles.NonSslPort, out var nonSslError), nonSslError);
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(adjustClientConfigurationFiles.AppServiceSslPort, out var appServiceSslError), appServiceSslError);
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(adjustClientConfigurationFiles.SecuredDataServicesPort, out var securedDataServicesError), securedDataServicesError);
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(adjustClientConfigurationFiles.HighSecuredAppServicesPort, out var highSecuredAppServicesError), highSecuredAppServicesError);
            // The RabbitMQ host name is checked for text before its port.
            Assertion.NotNullOrWhiteSpace(adjustClientConfigurationFiles.RabbitMqServerName, () => adjustClientConfigurationFiles.RabbitMqServerName);
            Assertion.IsTrue(TcpPortValidation.ValidateTcpPort(adjustClientConfigurationFiles.RabbitMqServicePort, out var rabbitMqErrors), rabbitMqErrors);
            Assertion.NotNull(adjustClientConfigurationFiles.WizardStartTimeStamp, () => adjustClientConfigurationFiles.WizardStartTimeStamp);
        }
    }
}
