/*
 * Settable configuration for a message broker server: Erlang home directory, advanced config file,
 * host and port, CA and server certificate files, key file, virtual host, credentials and restart
 * timeout.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IRabbitMqServerConfiguration
  {
    string ErlangHomeDirectory { get; set; }

    string AdvancedConfigFileFullName { get; set; }

    string ServerHostName { get; set; }
    int ServicePort { get; set; }

    string CaCertificateFileFullName { get; set; }
    string ServerCertificateFileFullName { get; set; }
    string ServerKeyFileFullName { get; set; }
    string VirtualHost { get; set; }
    string User { get; set; }
    string Password { get; set; }

    int ServiceRestartTimeOutInSeconds { get; set; }
  }
}
