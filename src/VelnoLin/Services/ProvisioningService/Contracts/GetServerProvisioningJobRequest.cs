namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to get a server provisioning job.
    /// </summary>
    [DataContract]
    public class GetServerProvisioningJobRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="GetServerProvisioningJobRequest" /> class.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="versionId">The version id.</param>
        public GetServerProvisioningJobRequest(Guid packageId, Guid versionId)
        {
            // The ids are stored unchecked; Assert rejects empty guids.
            this.PackageId = packageId;
            this.VersionId = versionId;
            // The tenant id is always set to this fixed value, the same one the client job request
            // uses, and no parameter can change it.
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
            // The tenant id is left out of the log message, since it never varies here.
            return string.Format("Package id: '{0}'. Version id: '{1}'.", this.PackageId, this.VersionId);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'GetServerProvisioningJobRequest'.
    /// </summary>
    public static class GetServerProvisioningJobRequestExtensions
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this GetServerProvisioningJobRequest request)
        {
            // A null request fails before the ids are read.
            Assertion.NotNull(request, () => request);
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            // The tenant id is not checked, because the constructor always sets it to a non-empty
            // value.
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
        }
    }
}
