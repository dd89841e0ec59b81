namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines server role declarations as in MS SQL specified.
    /// </summary>
    public enum SqlServerRoleDescriptor
    {
        /// <summary>
        /// Members of the bulkadmin fixed server role can run the BULK INSERT statement.
        /// </summary>
        Bulkadmin,
        /// <summary>
        /// Members of the dbcreator fixed server role can create, alter, drop, and restore any database.
        /// </summary>
        Dbcreator,
        /// <summary>
        /// Members of the diskadmin fixed server role are used for managing disk files.
        /// </summary>
        Diskadmin,
        /// <summary>
        /// Members of the processadmin fixed server role can end processes that are running in an instance of SQL Server.
        /// </summary>
        Processadmin,
        /// <summary>
        /// The member order fixes the underlying integers, Bulkadmin being 0 and Sysadmin 8, so
        /// inserting or reordering members changes any stored or compared numeric values. Public is
        /// the only member without a description; it stands between Processadmin and Securityadmin
        /// in the alphabetical sequence.
        /// </summary>
        Public,
        /// <summary>
        /// Members of the securityadmin fixed server role manage logins and their properties.
        /// </summary>
        Securityadmin,
        /// <summary>
        /// Members of the serveradmin fixed server role can change server-wide configuration options and shut down the server.
        /// </summary>
        Serveradmin,
        /// <summary>
        /// Members of the setupadmin fixed server role can add and remove linked servers by using Transact-SQL statements.
        /// Note: Membership in the sysadmin fixed server role is required when you use Management Studio.
        /// </summary>
        Setupadmin,
        /// <summary>
        /// Members of the sysadmin fixed server role can perform any activity in the server.
        /// </summary>
        SysAdmin
    }
}
