namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to delete a given provisioning job.
    /// </summary>
    [DataContract]
    public class DeleteProvisioningJobRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="DeleteProvisioningJobRequest" /> class.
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
        /// <param name="jobItemId">The job item id.</param>
        public DeleteProvisioningJobRequest(Guid packageId, Guid versionId, Guid jobItemId)
        {
            // The constructor stores the ids as given and does not validate them; an empty guid is
            // only rejected when Assert is called on the request.
            this.PackageId = packageId;
            // Package id and version id together select the job, since more than one provisioning
            // job may exist for a package.
            this.VersionId = versionId;
            // The job item id goes to ProvisioningJobItemId, whose name differs from the parameter
            // name; callers reading the contract see only the property name.
            this.ProvisioningJobItemId = jobItemId;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the provisioning job item id.
        /// </summary>
        [DataMember]
        public Guid ProvisioningJobItemId { get; private set; }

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

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // The job item id is not part of this log message, so log lines for two deletes in the
            // same package and version look alike.
            return string.Format("Package id: '{0}'. Version id: '{1}'..", this.PackageId, this.VersionId);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'DeleteProvisioningJobRequest'.
    /// </summary>
    public static class DeleteProvisioningJobRequestExtension
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this DeleteProvisioningJobRequest request)
        {
            // The checks run in order and stop at the first failure, so a null request is reported
            // before any id check.
            Assertion.NotNull(request, () => request);
            // All three ids must be non-empty; an empty job item id is reported before empty
            // package or version ids.
            Assertion.IsTrue(request.ProvisioningJobItemId != Guid.Empty, "ProvisioningJobItemId id must not be empty guid.");
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
        }
    }
}
