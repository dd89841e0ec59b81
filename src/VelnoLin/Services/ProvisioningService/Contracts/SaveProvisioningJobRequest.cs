namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to save a provisioning job.
    /// </summary>
    [DataContract]
    public class SaveProvisioningJobRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="SaveProvisioningJobRequest" /> class.
        /// </summary>
        /// <param name="provisioningJobDescriptor">The provisioning job descriptor.</param>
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
        public SaveProvisioningJobRequest(ProvisioningJobDescriptor provisioningJobDescriptor, Guid packageId, Guid versionId)
        {
            // The descriptor is stored by reference without validation; Assert rejects null.
            this.ProvisioningJobDescriptor = provisioningJobDescriptor;
            // Package id and version id are passed separately from the descriptor's own PackageId
            // and VersionId, and no code here makes them agree.
            this.PackageId = packageId;
            this.VersionId = versionId;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the provisioning job descriptor.
        /// </summary>
        [DataMember]
        public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; private set; }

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
            // Only the ids are logged, which keeps descriptor values out of the log, including the
            // password fields.
            return string.Format("Package id: '{0}'. Version id: '{1}'.", this.PackageId, this.VersionId);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'SaveProvisioningJobRequest'.
    /// </summary>
    public static class SaveProvisioningJobRequestExtensions
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this SaveProvisioningJobRequest request)
        {
            // A null request fails before any member is read.
            Assertion.NotNull(request, () => request);
            // Only the descriptor's presence is checked; none of its fields, such as the job id,
            // target or ports, are validated.
            Assertion.NotNull(request.ProvisioningJobDescriptor, () => request.ProvisioningJobDescriptor);
            // Both ids must be non-empty guids and are checked after the descriptor.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
        }
    }
}
