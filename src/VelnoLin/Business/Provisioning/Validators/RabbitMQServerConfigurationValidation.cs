/*
 * Checks a RabbitMQ server configuration field by field. The Erlang home, advanced config file,
 * host, certificate and key files, virtual host, user and password must be non-blank, and the
 * service port must be in range.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class RabbitMQServerConfigurationValidation
    {
        public static void Assert(this IRabbitMqServerConfiguration request)
        {
            Assertion.NotNullOrWhiteSpace(request.ErlangHomeDirectory, "ErlangHomeDirectory");
            Assertion.NotNullOrWhiteSpace(request.AdvancedConfigFileFullName, "AdvancedConfigFileFullName");
            Assertion.NotNullOrWhiteSpace(request.ServerHostName, "ServerHostName");
            // Zero is rejected, so the accepted range is 1 to 65535. For example, 5672 passes,
            // while 0 and 70000 fail.
            var result = request.ServicePort > 0 && request.ServicePort <= 65535;
            Assertion.IsTrue(result, "ServicePort must be between 0 and 65535");
            // The certificate and key paths are checked only as non-blank strings; there is no
            // File.Exists call here.
            Assertion.NotNullOrWhiteSpace(request.CaCertificateFileFullName, "CaCertificateFileFullName");
            Assertion.NotNullOrWhiteSpace(request.ServerCertificateFileFullName, "ServerCertificateFileFullName");
            Assertion.NotNullOrWhiteSpace(request.ServerKeyFileFullName, "ServerKeyFileFullName");
            Assertion.NotNullOrWhiteSpace(request.VirtualHost, "VirtualHost");
            Assertion.NotNullOrWhiteSpace(request.User, "User");
            Assertion.NotNullOrWhiteSpace(request.Password, "Password");
        }
    }
}
