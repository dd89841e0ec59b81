/*
 * Pairs a configuration file path with a database descriptor.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IHibernateConfiguration
  {
    string ConfigFile { get; }
    DatabaseDescriptor DatabaseDescriptor { get; }
  }
}
