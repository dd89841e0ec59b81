namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System;
    using System.Diagnostics;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.ProvisioningService.Contracts;

    /// <summary>
    /// Represents a request for persisting migration status.
    /// </summary>
    public class PersistMigrationStatusRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistMigrationStatusRequest"/> class.
        /// </summary>
        /// <param name="dataServicesRootUrl">
        /// Data services URL.
        /// </param>
        /// <param name="readUrlFromConfiguration">
        /// Determines whether URL is to be read from configuration file.
        /// </param>
        /// <param name="packageId">
        /// The package id.
        /// </param>
        /// <param name="versionId">
        /// The version id.
        /// </param>
        /// <param name="migrationStatus">
        /// The status of migration.
        /// </param>
        public PersistMigrationStatusRequest(string dataServicesRootUrl, bool readUrlFromConfiguration, Guid packageId, Guid versionId, MigrationStatus migrationStatus)
        {
            // The URL may legitimately be null when readUrlFromConfiguration is true, because the
            // consumer is expected to take it from configuration instead.
            this.DataServicesRootUrl = dataServicesRootUrl;
            this.ReadUrlFromConfiguration = readUrlFromConfiguration;
            this.PackageId = packageId;
            this.VersionId = versionId;
            this.MigrationStatus = migrationStatus;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a data services URL.
        /// </summary>
        public string DataServicesRootUrl { get; private set; }

        /// <summary>
        /// Gets a flag that determines whether URL is to be read from configuration file.
        /// </summary>
        public bool ReadUrlFromConfiguration { get; private set; }

        /// <summary>
        /// Gets the package id.
        /// </summary>
        public Guid PackageId { get; private set; }

        /// <summary>
        /// Gets the version id.
        /// </summary>
        public Guid VersionId { get; private set; }

        /// <summary>
        /// Gets a migration status.
        /// </summary>
        public MigrationStatus MigrationStatus { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Converts an object content to its string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public string ToLogMessageInternal()
        {
            return $"Data services root URL: '{this.DataServicesRootUrl}'. Read URL from configuration: '{this.ReadUrlFromConfiguration}'. Package id: '{this.PackageId}'. Version id: '{this.VersionId}'. Migration status: '{this.MigrationStatus}'.";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for the <see cref="PersistMigrationStatusRequest"/> class.
    /// </summary>
    public static class PersistMigrationStatusRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether objects is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this PersistMigrationStatusRequest request)
        {
            Assertion.NotNull(request, () => request);

            // The URL is required only when it is not read from configuration; with the flag set,
            // a null or blank URL passes.
            if (!request.ReadUrlFromConfiguration)
            {
                Assertion.NotNullOrWhiteSpace(request.DataServicesRootUrl, () => request.DataServicesRootUrl);
            }
            
            // MigrationStatus is not validated, so any enum value, including an undefined one, is
            // accepted.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
        }

        #endregion
    }
}
