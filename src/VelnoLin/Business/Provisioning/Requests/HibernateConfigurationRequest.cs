/*
 * Request that gives an action step a configuration file path and a database descriptor through
 * its contract interface, with its log line built by the shared extensions.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

public class HibernateConfigurationRequest :
    IActionRequest,
    IHibernateConfiguration
{
    private readonly string configFile;
    private readonly DatabaseDescriptor databaseDescriptor;

    public string ConfigFile => this.configFile;

    public DatabaseDescriptor DatabaseDescriptor => this.databaseDescriptor;

    public string ToLogMessageInternal()
    {
        // Casting to the contract interface sets the compile-time type, so the compiler binds the
        // overload that takes that interface.
        return LogMessageExtensions.ToLogMessageInternal((IHibernateConfiguration)this);
    }
}
