using System.Collections.Generic;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// Describes a database user to set up: its name, roles, and whether this database becomes the
    /// login's default.
    /// </summary>
    public class SetupDatabaseUserDescriptor
    {
        /// <summary>
        /// User name of the database user.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Indicates if the given database is the default database for the login user if
        /// such a login user exists.
        /// </summary>
        public bool IsDefaultDatabaseForLogin { get; set; }
        /// <summary>
        /// Database roles.
        /// </summary>
        public IReadOnlyCollection<SqlServerDatabaseRoleNames> DatabaseRoles { get; set; }
    }
}
