namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines the different configuration groups in the database.
    /// </summary>
    public enum ConfigurationGroupKey
    {
        /// <summary>
        /// Defines the configuration settings for unit tests. The use of this configuration group shoudl only be done by unit testss.
        /// </summary>
        UnitTest = -1,
        /// <summary>
        /// Defines the configuration settings for provisioning application.
        /// </summary>
        Provisioning = 0,
    }
}
