namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// What dropping a login forcibly did beyond dropping it.
    /// </summary>
    public enum LoginModificationResult
    {
        None,

        /// <summary>
        /// Users of databases that were mapped to the login were dropped too.
        /// </summary>
        UserMappingRemoved
    }

    /// <summary>
    /// What dropping a database user forcibly found.
    /// </summary>
    public enum UserModificationResult
    {
        None,

        /// <summary>
        /// The user's login holds server roles, which dropping the user does not revoke.
        /// </summary>
        RoleRejected
    }
}
