namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    ///     Defines the migration status.
    /// </summary>
    [DataContract]
    public enum MigrationStatus
    {
        /// <summary>
        ///     Indicates that a migration is not required.
        /// </summary>
        [EnumMember]
        NotRequired = 0,

        /// <summary>
        ///     Indicates that a migration is required but it is not started.
        /// </summary>
        [EnumMember]
        RequiredButNotStarted = 1,

        /// <summary>
        ///     Indicates that the migration is started.
        /// </summary>
        [EnumMember]
        Started = 2,

        /// <summary>
        ///     Indicates that the migration is terminated but the iteration finished so that the original data
        ///     has been restored. Therefore, one can start a new iteration from the scratch.
        /// </summary>
        [EnumMember]
        DoneWithErrors = 3,

        /// <summary>
        ///     Indicates that the migration finished successfully. Therefore, a new environment version can be set.
        /// </summary>
        [EnumMember]
        SuccessfullyDone = 4
    }

    /// <summary>
    ///     Defines the provisioning status.
    /// </summary>
    [DataContract]
    public enum ProvisioningStatus
    {
        /// <summary>
        ///     Indicates the environment has not been provisioned.
        /// </summary>
        [EnumMember]
        Unprovisioned = 0,

        /// <summary>
        ///     Indicates the environment is being provisioned.
        /// </summary>
        [EnumMember]
        Pending = 1,

        /// <summary>
        ///     Indicates the environment provisioning abnormally terminated.
        /// </summary>
        [EnumMember]
        DoneWithErrors = 3,

        /// <summary>
        ///     Indicates the environment provisioning successfully finished.
        /// </summary>
        [EnumMember]
        SuccessfullyDone = 4
    }

    /// <summary>
    ///     Defines an environment status descriptor.
    /// </summary>
    [DataContract]
    public class EnvironmentStatusDescriptor
    {
        #region Properties

        /// <summary>
        ///     Gets or sets the database version.
        /// </summary>
        [DataMember]
        public string DatabaseVersion { get; set; }

        /// <summary>
        ///     Gets or sets the provisioning status.
        /// </summary>
        [DataMember]
        public ProvisioningStatus ProvisioningStatus { get; set; }

        /// <summary>
        ///     Gets or sets the migration status.
        /// </summary>
        [DataMember]
        public MigrationStatus MigrationStatus { get; set; }

        #endregion
    }
}
