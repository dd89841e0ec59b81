/*
 * Holds an executable path and a server name.
 */
namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IRabbitMQClientConfiguration
  {
    string ExePath { get; }

    string ServerName { get; }
  }
}
