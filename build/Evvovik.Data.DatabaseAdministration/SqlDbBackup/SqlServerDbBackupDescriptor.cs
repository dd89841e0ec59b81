/*
 * Holds the connection values, fixed at construction, for the SQL Server that holds the databases
 * to back up. ToSqlServerDbBackupDescriptor fills them from the provisioning job, and
 * ToDatabaseDescriptor turns them into a Master connection string. No value is checked here.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Data.DatabaseAdministration.SqlDbBackup
{
    internal class SqlServerDbBackupDescriptor
    {
        private readonly DatabaseSystemName _sqlServer;
        private readonly string _dbServer;
        private readonly string _dbSqlServerInstance;
        /// <summary>
        /// Kept nullable all the way from the provisioning job, since ToDatabaseDescriptor appends
        /// a port only when one is set.
        /// </summary>
        private readonly int? _dbPort;
        /// <summary>
        /// This user and the password below are written into the connection string as they are,
        /// with Integrated Security off.
        /// </summary>
        private readonly string _dbSqlServerAdminUser;
        private readonly string _dbSqlServerAdminPassword;

        public SqlServerDbBackupDescriptor(DatabaseSystemName sqlServer, string dbServer,
                                           string dbSqlServerInstance, int? dbPort,
                                           string dbSqlServerAdminUser, string dbSqlServerAdminPassword)
        {
            _sqlServer = sqlServer;
            _dbServer = dbServer;
            _dbSqlServerInstance = dbSqlServerInstance;
            _dbPort = dbPort;
            _dbSqlServerAdminUser = dbSqlServerAdminUser;
            _dbSqlServerAdminPassword = dbSqlServerAdminPassword;
        }

        public DatabaseSystemName SqlServer
        {
            get { return _sqlServer; }
        }

        public string DbServer
        {
            get { return _dbServer; }
        }

        public string DbSqlServerInstance
        {
            get { return _dbSqlServerInstance; }
        }
        public int? DbPort
        {
            get { return _dbPort; }
        }

        public string DbSqlServerAdminUser
        {
            get { return _dbSqlServerAdminUser; }
        }

        public string DbSqlServerAdminPassword
        {
            get { return _dbSqlServerAdminPassword; }
        }
    }
}
