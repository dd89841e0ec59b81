namespace VelnoLin.Infrastructure.Advanced.Impersonation
{
    /// <summary>
    /// The logon types of LogonUser (LOGON32_LOGON_*).
    /// </summary>
    public enum LogonType
    {
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        Unlock = 7,
        NetworkCleartext = 8,
        /// <summary>
        /// Keeps the local identity and uses the credentials only for outbound network access.
        /// </summary>
        NewCredentials = 9
    }
}
