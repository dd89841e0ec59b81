/*
 * Request for adjusting SQL Server logins: it names the master database to work against, the
 * accounts to recreate and the login names to drop, plus a default database owner. The constructor
 * takes the database and the recreate list from the caller and starts the drop list empty. All
 * three collections and the descriptor can be replaced later through setters. The log text comes
 * from the ISqlServerLoginAdjustment formatter.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class SqlServerLoginAdjustmentRequest : IActionRequest, ISqlServerLoginAdjustment
    {

        private DatabaseDescriptor masterDatabaseDescriptor;
        private readonly string defaultDatabaseOwner;
        private ICollection<SqlServerAccount> reCreateSqlServerAccounts;
        private ICollection<string> dropSqlServerAccounts;

        public SqlServerLoginAdjustmentRequest(DatabaseDescriptor masterDatabaseDescriptor, ICollection<SqlServerAccount> sqlServerAccounts)
        {
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            // The caller's collection is stored by reference, so later changes made through either
            // reference show up on both sides.
            ReCreateSqlServerAccounts = sqlServerAccounts;
            // The drop list starts as an empty List<string> rather than null, so callers can add
            // names or enumerate it without a null check, until a setter replaces it.
            DropSqlServerAccounts = new List<string>();
            // The owner is fixed to the "sa" login and has no setter, unlike the other three
            // properties.
            this.defaultDatabaseOwner = "sa";
        }

        public DatabaseDescriptor MasterDatabaseDescriptor
        {
            get { return masterDatabaseDescriptor; }
            set { masterDatabaseDescriptor = value; }
        }

        public string DefaultDatabaseOwner
        {
            get { return defaultDatabaseOwner; }
        }

        public ICollection<SqlServerAccount> ReCreateSqlServerAccounts
        {
            get { return reCreateSqlServerAccounts; }
            set { reCreateSqlServerAccounts = value; }
        }

        public ICollection<string> DropSqlServerAccounts
        {
            get { return dropSqlServerAccounts; }
            set { dropSqlServerAccounts = value; }
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((ISqlServerLoginAdjustment)this);
        }
    }
}
