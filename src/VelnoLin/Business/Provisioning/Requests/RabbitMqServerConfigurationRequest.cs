/*
 * Mutable settings for configuring a RabbitMQ server: Erlang home, advanced config file, host and
 * port, CA, server certificate and key files, virtual host, credentials and a restart timeout. No
 * property is checked when set, so unset strings stay null and unset ints stay 0. Its log text
 * comes from the IRabbitMqServerConfiguration extension overload.
 */
namespace VelnoLin.Business.Provisioning.Requests
{
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Extensions;
    using VelnoLin.Services.Core;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

    public class RabbitMqServerConfigurationRequest : IActionRequest, IRabbitMqServerConfiguration
    {
        public string ErlangHomeDirectory { get; set; }

        public string AdvancedConfigFileFullName { get; set; }

        public string ServerHostName { get; set; }

        public int ServicePort { get; set; }

        public string CaCertificateFileFullName { get; set; }

        public string ServerCertificateFileFullName { get; set; }

        public string ServerKeyFileFullName { get; set; }

        public string VirtualHost { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public int ServiceRestartTimeOutInSeconds { get; set; }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IRabbitMqServerConfiguration)this);
        }
    }
}
