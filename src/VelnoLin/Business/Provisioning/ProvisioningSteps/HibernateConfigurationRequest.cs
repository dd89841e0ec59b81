/*
 * Builds the request for a Hibernate configuration action, pairing a config file path with a SQL
 * Server descriptor assembled from separate connection values.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public partial class HibernateConfigurationRequest : IActionRequest, IRequest, IHibernateConfiguration
    {
        public HibernateConfigurationRequest(string configFile, string serverUri, string database, string user, string password)
        {
            ConfigFile = configFile;
            // Example: server 'db1', database 'App', user 'u' and password 'p' give Data
            // Source=db1;Initial Catalog=App;Integrated Security=false;User Id=u;Password=p, that
            // is SQL authentication rather than Windows authentication.
            DatabaseDescriptor = new DatabaseDescriptor(DatabaseSystemName.SqlServer,
                string.Format("Data Source={0};Initial Catalog={1};Integrated Security=false;User Id={2};Password={3}", serverUri, database, user, password));
        }

        public string ToLogMessageInternal()
        {
            return string.Format("ConfigFile: {0}, DatabaseDescriptor: {1}", ConfigFile, DatabaseDescriptor);
        }
    }
}
