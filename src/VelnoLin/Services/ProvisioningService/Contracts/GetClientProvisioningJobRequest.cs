namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to get a client initial job.
    /// </summary>
    [DataContract]
    public class GetClientProvisioningJobRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="GetClientProvisioningJobRequest" /> class.
        /// </summary>
        /// <param name="packageId">
        ///     The package id.
        ///     <para>
        ///         There may be more than one provisioning jobs. Therefore, one must specify both a 'packageId'
        ///         and a 'versionId'.
        ///     </para>
        /// </param>
        /// <param name="versionId">
        ///     The version id.
        ///     <para>
        ///         There may be more than one provisioning jobs. Therefore, one must specify both a 'packageId'
        ///         and a 'versionId'.
        ///     </para>
        /// </param>
        /// <param name="clientName">The client name.</param>
        public GetClientProvisioningJobRequest(Guid packageId, Guid versionId, string clientName)
        {
            // Package id and version id together select the job, since more than one provisioning
            // job may exist.
            this.PackageId = packageId;
            this.VersionId = versionId;
            // The client name is stored unchecked here; Assert rejects null, empty or
            // whitespace-only names.
            this.ClientName = clientName;
            // The tenant id is always set to this fixed value; no constructor parameter can change
            // it, and the private setter leaves only deserialization to fill it otherwise.
            this.TenantId = Guid.Parse("817bb19c-95cb-40f3-9501-b7baa1d35cc5");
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
        ///     Gets the client name.
        /// </summary>
        [DataMember]
        public string ClientName { get; private set; }

        /// <summary>
        ///     Gets the tenant id.
        /// </summary>
        [DataMember]
        public Guid TenantId { get; private set; }

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // The tenant id is left out of the log message, since this constructor never varies
            // it.
            return string.Format("Package id: '{0}'. Version id: '{1}'. Client name: '{2}'.", this.PackageId, this.VersionId, this.ClientName);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'GetClientProvisioningJobRequest'.
    /// </summary>
    public static class GetClientProvisioningJobRequestExtensions
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this GetClientProvisioningJobRequest request)
        {
            // A null request fails before any member is read.
            Assertion.NotNull(request, () => request);
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
            // The tenant id is not checked here, because the constructor always sets it to a
            // non-empty value.
            Assertion.NotNullOrWhiteSpace(request.ClientName, () => request.ClientName);
        }
    }
}
