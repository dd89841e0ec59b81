/*
 * Reads the database descriptor from the given hibernate configuration file once, in the
 * constructor, and allows backups only when its system is SQL Server. Otherwise
 * VerifyBackupability throws a plain Exception naming the system.
 */
using System;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement;

namespace Evvovik.Data.DatabaseAdministration.SqlDbBackup
{
    internal class BackupDatabaseVerifier
    {
        private readonly DatabaseDescriptor _currentDatabaseConfigDescriptor;

        public BackupDatabaseVerifier(string hibernateCfgFullFilename)
        {
            _currentDatabaseConfigDescriptor = HibernateManagement.RetrieveDatabaseDescriptor(hibernateCfgFullFilename);
        }

        public bool IsBackupSupported()
        {
            return _currentDatabaseConfigDescriptor.DatabaseSystem == DatabaseSystemName.SqlServer;
        }

        public void VerifyBackupability()
        {
            // Program relies on this throw to stop before it contacts the provisioning service.
            if (!IsBackupSupported()) throw new Exception($"Your databasetype {_currentDatabaseConfigDescriptor.DatabaseSystem} is not supported.");
        }
    }
}
