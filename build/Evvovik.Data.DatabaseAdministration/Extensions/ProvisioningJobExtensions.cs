/*
 * Maps the provisioning job's SQL Server connection fields onto a SqlServerDbBackupDescriptor,
 * which the backup provider then turns into a connection string.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Data.DatabaseAdministration.SqlDbBackup;

namespace Evvovik.Data.DatabaseAdministration.Extensions
{
    internal static class ProvisioningJobExtensions
    {
        internal static SqlServerDbBackupDescriptor ToSqlServerDbBackupDescriptor(this ProvisioningJobDescriptor provisioningJobDescriptor)
        {
            // The database system is always set to SqlServer, whatever the job holds, and the port
            // stays nullable so it can be left out later.
            return new SqlServerDbBackupDescriptor(DatabaseSystemName.SqlServer,
                                                   provisioningJobDescriptor.DbServer,
                                                   provisioningJobDescriptor.DbSqlServerInstance,
                                                   provisioningJobDescriptor.DbPort,
                                                   provisioningJobDescriptor.DbSqlServerAdminUser,
                                                   provisioningJobDescriptor.DbSqlServerAdminPassword);
        }
    }
}
