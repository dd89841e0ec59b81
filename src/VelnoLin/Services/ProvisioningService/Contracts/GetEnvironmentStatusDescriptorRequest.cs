namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Services.Core;

    /// <summary>
    ///     Defines a request to get an environment status descriptor.
    /// </summary>
    [DataContract]
    public class GetEnvironmentStatusDescriptorRequest : IRequest
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="GetEnvironmentStatusDescriptorRequest" /> class.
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
        public GetEnvironmentStatusDescriptorRequest(Guid packageId, Guid versionId)
        {
            // The ids are stored unchecked; Assert rejects empty guids.
            this.PackageId = packageId;
            // Package id and version id are needed together, since more than one provisioning job
            // may exist.
            this.VersionId = versionId;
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

        #endregion

        /// <summary>
        ///     Returns an internal log message specific to the concrete implementation.
        /// </summary>
        /// <returns>A log message.</returns>
        public string ToLogMessageInternal()
        {
            // Both fields are logged, so this message identifies the request completely.
            return string.Format("Package id: '{0}'. Version id: '{1}'.", this.PackageId, this.VersionId);
        }
    }

    /// <summary>
    ///     Defines extension methods on 'GetEnvironmentStatusDescriptorRequest'.
    /// </summary>
    public static class GetEnvironmentStatusDescriptorRequestExtensions
    {
        /// <summary>
        ///     Asserts the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void Assert(this GetEnvironmentStatusDescriptorRequest request)
        {
            // A null request fails before any id is read.
            Assertion.NotNull(request, () => request);
            // Both ids must be non-empty guids; the package id is checked first, so it is reported
            // when both are empty.
            Assertion.IsTrue(request.PackageId != Guid.Empty, "Package id must not be empty guid.");
            Assertion.IsTrue(request.VersionId != Guid.Empty, "Version id must not be empty guid.");
        }
    }
}
