/*
 * Settable inputs for validating a database server: master database, desired SQL Server port, user
 * accounts, package, version and server job identifiers, and a first-install flag.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface IDatabaseServerValidation
  {
    DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    int DesiredSqlServerPort { get; set; }

    List<string> UserAccountList { get; set; }

    Guid PackageId { get; set; }
    Guid VersionId { get; set; }

    bool ProvisioningModeIsFirstInstall { get; set; }

    Guid ServerJobId { get; set; }
  }
}
