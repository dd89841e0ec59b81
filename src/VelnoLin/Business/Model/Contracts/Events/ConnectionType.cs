namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Identifies a connection type
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Notifications starts at 2, making S4Server 3 and LockServer 4. Inserting a member shifts
        /// the values after it.
        /// </summary>
        None,
        Notifications = 2,
        S4Server,
        LockServer,

        /// <summary>
        /// A user is logged in (Connected) or not.
        /// </summary>
        LoggedIn,
        CloudPluginMessaging,

        /// <summary>
        /// The connection to the database that persists the data.
        /// </summary>
        DbPersistence
    }
}
