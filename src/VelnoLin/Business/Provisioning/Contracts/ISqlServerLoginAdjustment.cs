/*
 * Declares account types with fixed values, and a contract listing logins to re-create and to
 * drop, a default owner and the master database.
 */
using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public enum SqlServerAccountType
  {
    Admin         = 0,
    SysAdmin      = 1,
    StandardUser  = 2
  }

  public interface ISqlServerLoginAdjustment
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; }

    string DefaultDatabaseOwner { get; }

    ICollection<SqlServerAccount> ReCreateSqlServerAccounts { get; }

    ICollection<string> DropSqlServerAccounts { get; }
  }
}
