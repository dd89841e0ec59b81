namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    ///     Defines error codes specific to the environment verifier.
    /// </summary>
    public static class EnvironmentVerifierErrorCode
    {
        /// <summary>
        ///     Indicates that loading an environment item failed.
        /// </summary>
        public const int LoadingEnvironmentItemFailed = 1;

        /// <summary>
        ///     Indicates that the database version is not acceptable from the point of view of the client.
        ///     <para>
        ///         One must recover the database or run a migration that will update it to the expected level.
        ///     </para>
        /// </summary>
        public const int UnacceptableDatabaseVersion = 2;

        /// <summary>
        ///     Indicates that a migration is not finished or that the migration status is not OK.
        /// </summary>
        public const int UnacceptableMigrationStatus = 3;

        /// <summary>
        ///     Indicates that server provisioning is not done.
        /// </summary>
        public const int CompleteServerProvisioningWizardFirst = 4;

        /// <summary>
        ///     Indicates that the server provisioning status is not acceptable.
        /// </summary>
        public const int UnacceptableServerProvisioningStatus = 5;

        /// <summary>
        ///     Indicates that client provisioning is not done.
        /// </summary>
        public const int CompleteClientProvisioningWizardFirst = 6;

        /// <summary>
        ///     Indicates that the client provisioning status is not acceptable.
        /// </summary>
        public const int UnacceptableClientProvisioningStatus = 7;
    }
}
