namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to verify an environment.
    /// </summary>
    [DataContract]
    public class EnvironmentVerificationRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="EnvironmentVerificationRequest" /> class.
        /// </summary>
        /// <param name="packageId">
        ///     The package id.
        ///     <para>
        ///         When a client verifies an environment, there is no way for him to tell us which version of the
        ///         environment he wants to verify. The client only knows which version of the provisioning service
        ///         he expects the verification request to go to. Therefore, the client passes a version id which is
        ///         the same as the provisioning service version id. Then, if an environment is not found, the
        ///         provisioning service will aquire an environment from one of its siblings.
        ///     </para>
        /// </param>
        /// <param name="versionId">
        ///     The version id.
        ///     <para>
        ///         When a client verifies an environment, there is no way for him to tell us which version of the
        ///         environment he wants to verify. The client only knows which version of the provisioning service
        ///         he expects the verification request to go to. Therefore, the client passes a version id which is
        ///         the same as the provisioning service version id. Then, if an environment is not found, the
        ///         provisioning service will aquire an environment from one of its siblings.
        ///     </para>
        /// </param>
        /// <param name="expectedDatabaseVersion">
        ///     The expected database version. It indicates the client is expeting to get the database provisioned at
        ///     a particular version.
        /// </param>
        /// <param name="clientName">The client name.</param>
        /// <param name="isInProvisioningMode">Indicates whether or not the client is in provisioning mode.</param>
        public EnvironmentVerificationRequest(Guid packageId, Guid versionId, string expectedDatabaseVersion, string clientName, bool isInProvisioningMode)
        {
            // The version id here is the provisioning service's own version id rather than an
            // environment version, as the parameter remarks explain; the service may then look up
            // the environment from a sibling.
            this.PackageId = packageId;
            this.VersionId = versionId;
            // The expected database version is kept as a string, so it is passed on exactly as the
            // client sent it.
            this.ExpectedDatabaseVersion = expectedDatabaseVersion;
            this.ClientName = clientName;
            // The provisioning-mode flag is carried with the request and appears in the log
            // message, but Assert places no rule on it because a bool always has a value.
            this.IsInProvisioningMode = isInProvisioningMode;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the package id.
        /// </summary>
        [DataMember]
        public Guid PackageId { get; private set; }

        /// <summary>
        ///     Gets the version id.
        /// </summary>
        [DataMember]
        public Guid VersionId { get; private set; }

        /// <summary>
        ///     Gets the expected database version.
        /// </summary>
        [DataMember]
        public string ExpectedDatabaseVersion { get; private set; }

        /// <summary>
        ///     Gets the client name.
        /// </summary>
        [DataMember]
        public string ClientName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the client is in provisioning mode.
        /// </summary>
        [DataMember]
        public bool IsInProvisioningMode { get; private set; }

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // Every field is logged, including the client name and expected version, so a failed
            // verification can be matched to the client and version it asked for.
            return string.Format("Package id: '{0}'. Version id: '{1}'. Expected database version: '{2}'. Client name: '{3}'. Provisioning mode: '{4}'.", this.PackageId, this.VersionId, this.ExpectedDatabaseVersion, this.ClientName, this.IsInProvisioningMode);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'EnvironmentVerificationRequest'.
    /// </summary>
    public static class EnvironmentVerificationRequestExtensions
    {
        #region Methods

        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this EnvironmentVerificationRequest request)
        {
            // A null request fails first, before any member is read.
            Assertion.NotNull(request, () => request);
            // Both ids must be non-empty guids; they are checked before the strings.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            // The client name and expected database version must be neither null, empty nor
            // whitespace only; a string of spaces fails just as null does.
            Assertion.NotNullOrWhiteSpace(request.ClientName, () => request.ClientName);
            // This check runs last, so a request that is wrong in several ways reports only the
            // first failing rule.
            Assertion.NotNullOrWhiteSpace(request.ExpectedDatabaseVersion, () => request.ExpectedDatabaseVersion);
        }

        #endregion
    }
}
