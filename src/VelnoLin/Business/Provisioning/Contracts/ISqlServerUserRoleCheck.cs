/*
 * Settable inputs for checking that a user holds an expected server role.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ISqlServerUserRoleCheck
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; set; }
    string UserName { get; set; }
    SqlServerRoleDescriptor ExpectedSqlServerRole { get; set; }
  }
}
